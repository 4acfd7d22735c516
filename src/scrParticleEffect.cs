using System.Collections;
using UnityEngine;

/// <summary>
/// One pooled effect: triggered, it goes to its target (or targetPos), emits, follows the
/// target, and switches itself off after duration.
/// </summary>
public class scrParticleEffect : MonoBehaviour {
	public Vector3 targetPos;
	public Transform target;
	public int emitCount = 30;
	public float duration = 2.0f;
	
	protected float ticker;
	protected bool playing;
	
	public void TriggerEffect(GameObject source) {
		transform.position = target != null ? target.position : targetPos;
		ticker = duration;
		playing = true;
		foreach (ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>()) {
			emitter.Emit(emitCount);
		}
	}
	
	public void TriggerEffectDelayed(GameObject source, float delay) {
		StartCoroutine(DelayedEffect(source, delay));
	}
	
	IEnumerator DelayedEffect(GameObject source, float delay) {
		yield return new WaitForSeconds(delay);
		TriggerEffect(source);
	}
	
	void Update() {
		if (!playing) {
			return;
		}
		if (target != null) {
			transform.position = target.position;
		}
		ticker -= Time.deltaTime;
		if (ticker <= 0.0f) {
			playing = false;
			target = null;
			gameObject.SetActiveRecursively(false);
		}
	}
}
