/*
 * Plays animName on every triggerCount-th entry of a collider tagged tagName, then restarts the
 * count. With triggerCount 3 it plays on entries 3, 6 and 9. A triggerCount below 1 never matches.
 */
using UnityEngine;

public class scrTriggerAnimWithTag : MonoBehaviour {

    public string tagName;
    public string animName;
    public Animation animObject;

    public int triggerCount = 1;

    private int count;

    // Use this for initialization
    void Start () 
    {
        count = 0;
    }

    void OnTriggerEnter(Collider other) 
    {
    	if(other.gameObject.tag == tagName) 
        {
            count++;
            if(count == triggerCount) {
                animObject.Play(animName);
                count = 0;
            }
    	}
    }
}
