/*
 * Runs the same lives-driven boss loop as scrBossController, with arm lasers added. Each frame it
 * counts the armLasers that still have lives and shows that count on the health bar. On the first
 * frame none remain, it deactivates the arm lightning and hits the boss's own crumble with a red
 * power-up strike. Lives changes then drive the hit reaction, timed special skill 0, and the death
 * animation, sinking and UnitDied report. crMyself is set in the inspector rather than fetched in
 * Start, and Start reads its lives.
 */
using System.Collections.Generic;
using UnityEngine;

public class scrBossController_Android : MonoBehaviour
{
	public string[] specialSkillAnims;
	public Transform[] specialSkillLocator;
	public scrParticleEffectManager[] specialSkillEffects;
	public scrAudioMute soundFx;
	public int[] specialSkillSounds;
	public float[] specialSkillEffectDelays;
	
	public scrCrumble3[] armLasers;
	public float[] armRotations;
	public GameObject armLightning;
	
	public Collider bodyCollider;
	
	public scrGui_BarGraph healthBar;
	
	protected Interaction_Patrol ipMyself;
	protected SteeringAgentComponent saMyself;
	/// <summary>
	/// Public so it can be assigned directly; Start reads crMyself.lives, so it must be set before
	/// Start runs.
	/// </summary>
	public scrCrumble3 crMyself;
	protected bool alive;
	protected bool dying;
	//za special skills!
	protected int currLives;
	protected float specialTicker;
	
	/// <summary>
	/// hasArms stays true until the first frame with no laser lives left.
	/// </summary>
	protected bool hasArms = true;
	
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
		
		alive=true;
		dying=false;
		currLives=crMyself.lives;
		specialTicker=3.0f;
	}
	
	private void DoSpecialSkillDelayed(int index, float delay)
	{
		// The skill runs after delay seconds of scaled game time, through a coroutine on this
		// component.
		StartCoroutine(_DoSpecialSkillDelayed(index,delay) );
	}
	
	private System.Collections.IEnumerator _DoSpecialSkillDelayed(int index, float delay)
	{
		yield return new WaitForSeconds(delay);
		DoSpecialSkill(index);
	}
	
	private void DoSpecialSkill(int index)
	{
		// alive is checked when the skill runs, so a skill queued before death does nothing.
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
			// Sounds and delays are also read at index + 1, so they need one more entry than the
			// skill index.
			soundFx.PlaySFXDelayed(specialSkillSounds[index + 1],specialSkillEffectDelays[index + 1]);
			
			ipMyself.PausePatrolDelayed(false,1.0f);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(alive)
		{
			bool anyLasers=false;
			int laserCount=0;
			// Counts lasers with lives above zero; with three lasers and one destroyed, laserCount
			// is 2 and anyLasers stays true.
			foreach(scrCrumble3 laser in armLasers)
			{
				if(laser.lives>0)
				{
					anyLasers=true;
					laserCount++;
				}
			}
			
			// The bar shows remaining arm lasers, not the boss's own lives.
			healthBar.CurrValue=laserCount;
			
			// Runs once, on the first frame with no laser lives left. Power 10000 makes this a single
			// overwhelming hit.
			if(hasArms && !anyLasers)
			{
				hasArms=false;
				armLightning.SetActiveRecursively(false);
				
				//Zap it!
				crMyself.doCollision(10000.0f,crMyself.tower,null,PowerUpType.pu_Red);
				
			}
			
			// Death is checked after the zap, so lives lost to the zap are seen this same frame.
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
				// A lives drop counts as a hit: the new count is stored, the patrol pauses and the
				// hit animation plays.
				ipMyself.PausePatrol(true);
				saMyself.PlayArbitraryAnimation("hits3",true);
				// Random.value 0.25 gives a 1.25 s delay: the skill fires then, patrol resumes at
				// 2.25 s and attacks wait 2.75 s.
				float delay=1 + 1.0f*Random.value;
				ipMyself.PausePatrolDelayed(false,delay + 1.0f);
				ipMyself.SetAttackDelay(delay+1.5f);
				DoSpecialSkillDelayed(0,delay);
				
				specialTicker=6.0f+Random.value*6.0f;
			}
			else
			{
				// With no hit, the countdown runs; below zero it fires skill 0 and picks a new 6
				// to 12 second wait.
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
			// The timer starts at 8 on death: the boss waits, sinks for the last 2 seconds, then
			// reports.
			specialTicker-=sTK.f_deltaTime;
			if(specialTicker<0.0f)
			{
				//CONTRATULATIONS!!!! YA DEAD!
				
				if(ipMyself.m_controlBase!=null)
				{
					ipMyself.m_controlBase.UnitDied(ipMyself);
				}
			}
			else if(specialTicker<2.0f)
			{
				//and sink!
				transform.position+=new Vector3(0.0f,-2.0f*sTK.f_deltaTime,0.0f);
			}
		}
	}
}
