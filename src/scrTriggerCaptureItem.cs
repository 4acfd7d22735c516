/*
 * A pickup that spins and bobs in place until a collider tagged tagName enters. That object's
 * Interaction_Patrol is then marked as carrying it, and this object follows the carrier's position
 * each frame. ItemDropped releases it. isReturned and returnedTo are set by
 * scrTriggerCaptureItemReturned.
 */
using UnityEngine;

public class scrTriggerCaptureItem : MonoBehaviour {

    public bool isCaptured;
    public bool isReturned;
    public string tagName;
    public GameObject item;
    protected Interaction_Patrol aiControl;
    public GameObject returnedTo;

    private Vector3 offset;
    private scrTimeKeeper sTK;
    private float spinFactor = 100.0f;
    private float bounceFactor = 0.75f;
    private float bounceSpeed = 1.0f;

    // Use this for initialization
    void Start () {
        isCaptured = false;
        isReturned = false;
        sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
        offset = item.transform.localPosition;
    }

    // Update is called once per frame
    void Update () {
        if(isCaptured) {
            // While captured, the whole trigger object moves with the carrier, and the item stops
            // spinning and bobbing.
            transform.position = aiControl.transform.position;
        }
        else {
            // Real-time deltas keep the idle animation running while paused. The bob swings 0.75
            // units either side of the offset, with a 2-second period at bounceSpeed 1.
            item.transform.Rotate(0, spinFactor * sTK.f_realDeltaTime, 0);
            item.transform.localPosition = offset + new Vector3(0, bounceFactor * Mathf.Sin(sTK.f_realTime * Mathf.PI * bounceSpeed), 0);
        }
    }

    void OnTriggerEnter(Collider other) 
    {
        // Once captured, further entries are ignored until ItemDropped clears the flag.
        if(!isCaptured) {
            if(other.gameObject.tag == tagName) {
                aiControl = other.gameObject.GetComponent<Interaction_Patrol>();
                aiControl.hasItem = true;
                aiControl.captureItem = this;
                isCaptured = true;
            }
        }
    }

    public void ItemDropped() {
        isCaptured = false;
    }
}
