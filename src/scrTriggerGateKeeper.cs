/*
 * A gate trigger. Tagged units that enter while the gate still has lives are ordered to attack it.
 * While the gate's lives are zero, any unit staying in the trigger has its patrol pause lifted.
 */
using UnityEngine;

public class scrTriggerGateKeeper : MonoBehaviour {

    public UIProgressBar pbGateHealth;
    public scrCrumble3 crGateTarget;
    public string tagName;

    // Use this for initialization
    void Start () {
        
    }

    void OnTriggerEnter(Collider other) 
    {
    	// Only entry issues the Attack order. A unit already inside when the gate is rebuilt is
    	// not ordered again.
    	if(other.gameObject.tag == tagName) {
            Interaction_Patrol ip = other.gameObject.GetComponent<Interaction_Patrol>();
            if(ip != null) {
                if(crGateTarget.lives > 0) {
                    ip.Attack(crGateTarget);
                }
            }
    	}
    }

    void OnTriggerStay(Collider other) 
    {
        // if gate is destroyed, remove the pause on patrol
        if(crGateTarget.lives == 0) {
            // This check ignores tagName, so any collider with an Interaction_Patrol is released.
            Interaction_Patrol ip = other.gameObject.GetComponent<Interaction_Patrol>();
            if(ip != null) {
                ip.PausePatrol(false);
            }
        }
    }
}
