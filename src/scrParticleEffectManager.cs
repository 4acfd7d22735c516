using UnityEngine;

/// <summary>
/// A pool of effects. GetFreeEffect gives one that is not playing, or, when all are, each in turn.
/// </summary>
public class scrParticleEffectManager : MonoBehaviour {
	public scrParticleEffect[] effects;
	
	protected int next;
	
	void Awake() {
		if (effects.Length == 0) {
			effects = GetComponentsInChildren<scrParticleEffect>(true);
		}
	}
	
	public scrParticleEffect GetFreeEffect() {
		foreach (scrParticleEffect effect in effects) {
			if (!effect.gameObject.active) {
				return effect;
			}
		}
		next = (next + 1) % effects.Length;
		return effects[next];
	}
	
	public void DeactivateAll() {
		foreach (scrParticleEffect effect in effects) {
			effect.gameObject.SetActiveRecursively(false);
		}
	}
}
