using UnityEngine;

/// <summary>
/// Return zone: marks a carried item as returned and records this object as its destination.
/// </summary>
public class scrTriggerCaptureItemReturned : MonoBehaviour {

    private scrTriggerCaptureItem item;

    // Use this for initialization
    void Start () {
        
    }

    // Update is called once per frame
    void Update () {
        
    }

    void OnTriggerEnter(Collider other) 
    {
        if((item = other.GetComponent<scrTriggerCaptureItem>()) != null)
        {
            // Items that are not being carried are ignored.
            if(item.isCaptured) {
                item.isReturned = true;
                item.returnedTo = gameObject;
            }
    	}
    }
}
