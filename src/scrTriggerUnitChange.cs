/*
 * When an object with the enemy tag enters the trigger, a copy of the goChangeTo template is
 * placed under the same parent at the same local position. The copy is given to the level
 * controller through UnitChanged, and the entering unit is then reported through UnitRemoved,
 * together with its patrol when it has one.
 */
using UnityEngine;

public class scrTriggerUnitChange : MonoBehaviour {

	public GameObject goChangeTo;
	public string enemyTag;
	public scrLevelControlBase levelController;
	
	// Use this for initialization
	void Start () {
	
	}
	
	
	void OnTriggerEnter ( Collider other )
	{
		if ( other.gameObject.tag == enemyTag )
		{
			SpawnNewUnit( 1.0f );
			Interaction_Patrol theirPatrol = other.gameObject.GetComponent<Interaction_Patrol>();
			if ( theirPatrol != null ) {
				levelController.gameObject.SendMessage( "UnitRemoved", theirPatrol );
			} else {
				levelController.gameObject.SendMessage( "UnitRemoved" );
			}
		}
	}
	
	//------------------------------------------
	void SpawnNewUnit( float speedModifier )
	{
		if ( goChangeTo != null )
		{
			GameObject goNew = Instantiate( goChangeTo ) as GameObject;
			goNew.transform.parent = goChangeTo.transform.parent;
			goNew.transform.localPosition = goChangeTo.transform.localPosition;		
		
			Interaction_Patrol newPatrol = goNew.GetComponentInChildren<Interaction_Patrol>();
			// The template needs an Interaction_Patrol in its children, with a
			// SteeringAgentComponent on the same object.
			SteeringAgentComponent newAgent = newPatrol.GetComponent<SteeringAgentComponent>();
			// A modifier of 1.0 leaves the top speed as it is; 0.5 would halve it.
			newAgent.m_maxSpeed *= speedModifier;
			
			newPatrol.m_controlBase = levelController;
			
			levelController.gameObject.SendMessage( "UnitChanged", newPatrol );
		}
	}
}
