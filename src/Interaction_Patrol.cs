using System.Collections;
using UnityEngine;

/// <summary>
/// A unit's fight state. Attack makes it strike its target's crumble with m_attackChance once a second
/// until the target is down; a paused (frozen, stunned, dancing) unit does not strike. When its own
/// crumble is down it drops the item it carries and reports its death to the level controller, unless a boss
/// script on it reports that after its death plays out.
/// </summary>
public class Interaction_Patrol : MonoBehaviour {
	public scrLevelControlBase m_controlBase;
	public float m_attackChance = 0.5f;
	public float m_attackForce = 10.0f;
	public bool hasItem;
	public scrTriggerCaptureItem captureItem;
	
	protected bool paused;
	protected bool died;
	protected float attackDelay;
	protected scrCrumble3 target;
	protected scrCrumble3 myCrumble;
	
	void Start() {
		myCrumble = GetComponent<scrCrumble3>();
	}
	
	void Update() {
		if (died) {
			return;
		}
		if (myCrumble != null && myCrumble.lives <= 0) {
			died = true;
			if (hasItem) {
				hasItem = false;
				captureItem.ItemDropped();
			}
			if (m_controlBase != null && GetComponent<scrBossController>() == null && GetComponent<scrBossController_Android>() == null) {
				m_controlBase.UnitDied(this);
			}
			return;
		}
		if (paused || target == null || target.lives <= 0) {
			return;
		}
		attackDelay -= Time.deltaTime;
		if (attackDelay <= 0.0f) {
			attackDelay = 1.0f;
			if (Random.value < m_attackChance) {
				target.doCollision(m_attackForce, myCrumble != null ? myCrumble.tower : null, null, PowerUpType.pu_None);
			}
		}
	}
	
	public void Attack(scrCrumble3 crTarget) {
		target = crTarget;
	}
	
	public void PausePatrol(bool pause) {
		paused = pause;
	}
	
	public void PausePatrolDelayed(bool pause, float delay) {
		StartCoroutine(DelayedPause(pause, delay));
	}
	
	IEnumerator DelayedPause(bool pause, float delay) {
		yield return new WaitForSeconds(delay);
		paused = pause;
	}
	
	public void SetAttackDelay(float delay) {
		attackDelay = delay;
	}
	
	/// <summary>
	/// Stops and dances on.
	/// </summary>
	public void Dance(float time) {
		PausePatrol(true);
		SteeringAgentComponent agent = GetComponent<SteeringAgentComponent>();
		if (agent != null) {
			agent.PlayArbitraryAnimation("dance", true);
		}
	}
}
