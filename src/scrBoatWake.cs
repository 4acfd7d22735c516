/*
 * Grows and speeds up a boat's wake from the boat rigidbody's speed, easing toward it each frame
 * with the scene time keeper's delta time.
 */
using UnityEngine;
public class scrBoatWake : MonoBehaviour
{
	public Rigidbody boat;
	public float fullspeed;
	public Animation wake;
	public float animspeed;
	protected float currspeed;
	private scrTimeKeeper sTK;
	
	void Start()
	{
		transform.localScale=Vector3.zero;
		currspeed=0.0f;
		
		sTK=FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
	}
	void Update()
	{
		// Squared speed is divided by fullspeed, so speed 3 with fullspeed 9 gives 9/9 = 1, a
		// full-size wake.
		float pct=Mathf.Clamp(boat.velocity.sqrMagnitude/fullspeed,0.0f,1.0f);
		currspeed=Mathf.Lerp(currspeed,pct,sTK.f_deltaTime);
		
		transform.localScale=new Vector3(currspeed,1.0f,currspeed);
		
		wake["boatWake"].speed=currspeed*animspeed;
	}
}
