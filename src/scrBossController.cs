/*
 * Runs a boss's reactions from the lives count on its scrCrumble3, checked each frame. A lost life
 * plays a hit animation and schedules special skill 0 after a random 1 to 2 second delay.
 * Otherwise a countdown fires that skill every 6 to 12 seconds. A skill pauses the patrol, plays
 * its animation, fires a pooled particle effect at its locator and queues two delayed sounds. At
 * zero lives the boss plays its death animation, sinks during the last 2 of 8 seconds, then
 * reports UnitDied to the patrol's level control.
 */
using System.Collections.Generic;
using UnityEngine;

public class scrBossController : MonoBehaviour
{
	public string[] specialSkillAnims;
	public Transform[] specialSkillLocator;
	public scrParticleEffectManager[] specialSkillEffects;
	public scrAudioMute soundFx;
	public int[] specialSkillSounds;
	public float[] specialSkillEffectDelays;
	
	protected Interaction_Patrol ipMyself;
	protected SteeringAgentComponent saMyself;
	protected scrCrumble3 crMyself;
	protected bool alive;
	protected bool dying;
	//za special skills!
	protected int currLives;
	/// <summary>
	/// specialTicker counts down to the next skill while alive and is reused as the death timer
	/// while dying.
	/// </summary>
	protected float specialTicker;
	
	private scrTimeKeeper sTK;
	
	void Awake()
	{
		sTK=FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
	}
	
	// Use this for initialization
	void Start ()
	{
		ipMyself=GetComponent<Interaction_Patrol>();
		saMyself=GetComponent<SteeringAgentComponent>();
		crMyself=GetComponent<scrCrumble3>();
		
		alive=true;
		dying=false;
		// currLives holds the last seen lives, so a hit is detected as a change in the count.
		currLives=crMyself.lives;
		specialTicker=3.0f;
	}
	
	private void DoSpecialSkillDelayed(int index, float delay)
	{
		// WaitForSeconds uses scaled game time, so pausing time also delays the skill.
		StartCoroutine(_DoSpecialSkillDelayed(index,delay) );
	}
	
	private System.Collections.IEnumerator _DoSpecialSkillDelayed(int index, float delay)
	{
		yield return new WaitForSeconds(delay);
		DoSpecialSkill(index);
	}
	
	private void DoSpecialSkill(int index)
	{
		// alive is checked when the skill actually runs, so a delayed skill scheduled before death
		// is dropped.
		if(alive && index<specialSkillAnims.Length)
		{
			ipMyself.PausePatrol(true);
			ipMyself.PausePatrolDelayed(false,1.0f);
			ipMyself.SetAttackDelay(1.5f);
			
			ipMyself.PausePatrol(true);
			saMyself.PlayArbitraryAnimation(specialSkillAnims[index],true);
			
			scrParticleEffect p_effect=specialSkillEffects[index].GetFreeEffect();
			p_effect.gameObject.active=true;
			p_effect.targetPos=specialSkillLocator[index].position;
			p_effect.TriggerEffectDelayed(gameObject,specialSkillEffectDelays[index]);
			
			soundFx.PlaySFXDelayed(specialSkillSounds[index],specialSkillEffectDelays[index]);
			// Sounds and delays are also read at index + 1, so those arrays need one more entry
			// than the skill index.
			soundFx.PlaySFXDelayed(specialSkillSounds[index + 1],specialSkillEffectDelays[index + 1]);
			
			ipMyself.PausePatrolDelayed(false,1.0f);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(alive)
		{
			// Death takes priority over a lives change in the same frame.
			if(crMyself.lives==0)
			{
				alive=false;
				ipMyself.PausePatrol(true);
				saMyself.PlayArbitraryAnimation("death",true);
				saMyself.m_permaDead = true;
				
				dying=true;
				specialTicker=8.0f;
			}
			else if(crMyself.lives!=currLives)
			{
				//oh damn this got hit! special!
				currLives=crMyself.lives;
				ipMyself.PausePatrol(true);
				saMyself.PlayArbitraryAnimation("hits3",true);
				// delay is 1 to 2 s; Random.value 0.5 gives 1.5 s, so the skill fires at 1.5 s,
				// patrol resumes at 2.5 s and attacks wait 3 s.
				float delay=1 + 1.0f*Random.value;
				ipMyself.PausePatrolDelayed(false,delay + 1.0f);
				ipMyself.SetAttackDelay(delay+1.5f);
				DoSpecialSkillDelayed(0,delay);
				
				// A hit also restarts the periodic countdown at 6 to 12 seconds.
				specialTicker=6.0f+Random.value*6.0f;
			}
			else
			{
				// No hit this frame, so the periodic countdown runs down.
				specialTicker-=sTK.f_deltaTime;
				if(specialTicker<0.0f)
				{
					//oh shi special!
					DoSpecialSkill(0);
					specialTicker=6.0f+Random.value*6.0f;
				}
			}
			
		}
		else if(dying)
		{
			//play death anim, sit around for a few seconds, then sink away
			specialTicker-=sTK.f_deltaTime;
			// After the 8-second death timer runs out, the boss reports itself dead if a level
			// control is set.
			if(specialTicker<0.0f)
			{
				if(ipMyself.m_controlBase!=null)
				{
					ipMyself.m_controlBase.UnitDied(ipMyself);
				}
			}
			else if(specialTicker<2.0f)
			{
				// During the last 2 seconds the boss sinks 2 units per second, about 4 units in
				// all.
				transform.position+=new Vector3(0.0f,-2.0f*sTK.f_deltaTime,0.0f);
			}
		}
	}
}
