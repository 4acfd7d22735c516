using UnityEngine;

/// <summary>
/// Base of every shot. The weapon that fires it hands it the team (tower) and itself (weapon), then
/// calls Shoot. A dying shot removes itself after dieTime; a shot stuck in place (dead) stays, and one
/// that flies past lifeTime without landing removes itself.
/// </summary>
public class scrProjectile : MonoBehaviour {
	public scrTowerBehaviour tower;
	public scrCatapultBehaviour weapon;
	public scrAudioMute soundFx;
	public ParticleEmitter explosionEmitter;
	public scrParticleEffectManager hitEffect;
	public float power = 10.0f;
	public float explosionRadius = 5.0f;
	public PowerUpType puType;
	public float lifeTime = 20.0f;
	public float dieTime = 3.0f;
	
	protected bool dying;
	protected bool detonated;
	protected bool dead;
	protected bool hasHitTarget;
	protected int sink;
	protected scrTimeKeeper sTK;
	protected float flightTime;
	protected float dyingTime;
	
	public virtual void Shoot() {
		MyShoot();
	}
	
	/// <summary>
	/// True until the shot lands somewhere.
	/// </summary>
	public bool InFlight() {
		return !dying && !detonated;
	}
	
	protected void MyStart() {
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		if (soundFx == null) {
			soundFx = FindObjectOfType(typeof(scrAudioMute)) as scrAudioMute;
		}
	}
	
	protected void MyShoot() {
		dying = false;
		detonated = false;
		dead = false;
		hasHitTarget = false;
		sink = 0;
		flightTime = 0.0f;
		dyingTime = 0.0f;
	}
	
	protected void MyUpdate() {
		if (dead) {
			return;
		}
		flightTime += Time.deltaTime;
		if (dying) {
			dyingTime += Time.deltaTime;
		}
		if (dyingTime > dieTime || (flightTime > lifeTime && !detonated)) {
			Destroy(gameObject);
		}
	}
}
