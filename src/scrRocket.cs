using UnityEngine;

/// <summary>
/// Homing rocket that flies toward targetLock after fireDelay runs out and explodes on the first
/// non-bouncy collision.
/// </summary>
public class scrRocket : MonoBehaviour {

    public ParticleEmitter explosionEmitter;
    public float explosionRadius = 5;
    public float power = 10;
    public float speed = 10;
    public float goalSlerpDelay = 0.5f;
    public ParticleEmitter smokeEmitter;

    public Vector3 targetPos;
    public Transform targetLock;
    public float fireDelay;

    protected float goalSlerp = 2.0f;
    protected bool detonated;
    public Vector3 thrustDir;
    protected Vector3 originScale;
    protected bool headToTarget;
    protected Transform myTransform;

    // Use this for initialization
    void Start () {
        myTransform = transform;
        originScale = transform.localScale;
        headToTarget = false;
        targetPos = targetLock.position;
    }
	
	// Update is called once per frame
	void Update () {
        // fireDelay counts down to zero or just below, then the next frame clamps it to zero and
        // starts homing; a delay of zero starts it on the first frame.
        if(fireDelay > 0) {
            fireDelay -= Time.deltaTime;
        }
        else {
            fireDelay = 0;
            headToTarget = true;
        }

        if(headToTarget) {

            // For goalSlerpDelay seconds the rocket keeps its launch direction before it starts
            // turning toward the target.
            if (goalSlerpDelay < 0) {
                thrustDir = Vector3.Slerp(thrustDir, targetLock.position - myTransform.position, Time.deltaTime * goalSlerp);
            }
            else {
                goalSlerpDelay -= Time.deltaTime;
            }

            // Movement always uses speed, so the rocket travels at a constant rate whatever the
            // length of thrustDir.
            Vector3 newPos = myTransform.position + thrustDir.normalized * Time.deltaTime * speed;
            myTransform.position = newPos;
            myTransform.forward = thrustDir;
        }
	}

    void OnCollisionEnter(Collision other) {
        // Hits on BouncySurface are ignored entirely; any other hit destroys the rocket.
        if(other.gameObject.tag != "BouncySurface") {
            // detonated stops a second explosion if more collisions arrive before Destroy takes
            // effect at frame end.
            if (!detonated) {
                detonated = true;
                GameObject obj = Instantiate(explosionEmitter.gameObject) as GameObject;
                obj.transform.position = transform.position;
                obj.active = true;
                obj.particleEmitter.Emit(50);
            }

            Destroy(gameObject);
        }
    }
}
