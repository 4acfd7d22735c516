/*
 * Drives a wake for a boat that is moved by animation rather than physics. Each frame, the
 * distance the boat moved sets an eased speed, which scales the wake and sets the speeds of the
 * wake and boat walk animations. Enabling the object starts the target's walk clip 7.5 seconds in
 * and plays the boat's walk. Once the target's walk time passes 26.5 seconds, the object
 * deactivates and reports BoatDied to the level control. OnDisable also reports BoatDied when the
 * health lives are zero.
 */
using UnityEngine;
public class scrBoatWakeFake : MonoBehaviour
{
	public float fullspeed;
	public Animation target;
	public Animation boat;
	public Animation wake;
	public float animspeed;
	public float animspeedWalk;
	public float animspeedTarget;
	public scrLevelControlBase m_controlBase;
	public scrCrumble3 health;
	
	protected float currspeed;
	protected Vector3 lastPos;
	
	private scrTimeKeeper sTK;
	
	void Start()
	{
		wake.transform.localScale=Vector3.zero;
		lastPos=boat.transform.position;
		currspeed=0.0f;
		
		sTK=FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
	}
	void Update()
	{
		// Squared distance moved since the last frame over fullspeed, clamped to 0..1, because this
		// boat is moved by animation rather than by a rigidbody.
		float pct=Mathf.Clamp((boat.transform.position - lastPos).sqrMagnitude/fullspeed,0.0f,1.0f);
		lastPos=boat.transform.position;
		// Lerp by frame delta eases currspeed toward pct: with delta 0.02, currspeed 0 and pct 1,
		// currspeed is 0.02 after one frame.
		currspeed=Mathf.Lerp(currspeed,pct,sTK.f_deltaTime);
		
		wake.transform.localScale=new Vector3(currspeed,1.0f,currspeed);
		
		wake["boatWake"].speed=currspeed*animspeed;
		boat["walk"].speed=currspeed*animspeedWalk;
		
		// Past 26.5 seconds into the target's walk clip, this boat's run ends.
		if(target["walk"].time>26.5f)
		{
			gameObject.SetActiveRecursively(false);
			m_controlBase.BoatDied(this);
		}
	}
	
	void OnEnable()
	{
		target["walk"].speed=animspeedTarget;
		target["walk"].time=7.5f;
		target.Play("walk");
		boat.Play("walk");
	}
	
	void OnDisable()
	{
		// Reports a death on deactivation only when a level control is set and the boat's health
		// has no lives left.
		if(m_controlBase!=null && health.lives==0)
		{
			m_controlBase.BoatDied(this);
		}
	}
}
