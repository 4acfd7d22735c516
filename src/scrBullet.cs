/*
 * Handles a bullet projectile built on scrProjectile, sending both collisions and trigger contacts
 * through HandleContact. A direct crumble hit scores for the firing tower and plays a surface
 * sound. The first contact by a non-environmental bullet also plays an impact sound, spawns an
 * emitter and a pooled hit effect, and damages and pushes everything within explosionRadius.
 * Bullets flagged destroyBullet deactivate on any non-player contact and are destroyed a second
 * later. WeaponHit is guarded by hasHitTarget.
 */
using UnityEngine;

public class scrBullet : scrProjectile
{
	protected Vector3	originScale;
	protected bool		didDetonate;
	protected float		originY;
	
	public bool			environmental;
	public bool			destroyBullet;
	
	// Use this for initialization
	void Start ()
	{
		originScale = transform.localScale;
		originY = transform.position.y;
		
		MyStart();
	}
	
	public override void Shoot()
	{
		// Torque is taken from the current facing before the bullet is turned to a random
		// direction; MyShoot follows.
		rigidbody.AddTorque(Vector3.Cross(transform.forward, transform.up) * -20);
		transform.forward = Random.onUnitSphere;
		MyShoot();
	}

	
	// Update is called once per frame
	void Update ()
	{
		MyUpdate();
	}
	
	void OnCollisionEnter(Collision other)
	{
		HandleContact(other.gameObject);
	}

	void OnTriggerEnter(Collider other)
	{
		HandleContact(other.gameObject);
	}
	
	void HandleContact(GameObject other)
	{
		// didDetonate is reset on each contact, while detonated persists, so the blast happens
		// only once.
		didDetonate = false;
		
		if(other.tag != "Player")
		{
			// Environmental bullets never set dying and never blast.
			if (!environmental)
			{
				dying = true;
			}
				
			if(other.GetComponent<scrPowerUp>()!=null)
			{
				if(hasHitTarget != true)
				{
					if(weapon!=null)
					{
						weapon.WeaponHit();
					}
				}
				hasHitTarget = true;
			}
			scrCrumble3	scCrumbleCol;
			if((scCrumbleCol = other.GetComponent("scrCrumble3") as scrCrumble3) != null)
			{
	           	int scoreIncrease=scCrumbleCol.doCollision(rigidbody.velocity.magnitude,collider.bounds.center, tower, tower.floater, puType);
                if(scoreIncrease>0)
				{
					if(tower==scCrumbleCol.tower)
					{
						// Own-tower hits are halved and negated and others doubled, so 10 becomes
						// -5 or 20; the floater shows AddPoints's return.
						scoreIncrease = -scoreIncrease / 2;
					}
					else
					{
						scoreIncrease *= 2;
					}
					scoreIncrease = tower.AddPoints(scoreIncrease, 1);
					if(scoreIncrease>0)
					{
                    	tower.floater.NewScoreFloater(transform.position, scoreIncrease, tower.orbitCam.gameCamera);
					}
					didDetonate = true;
					if(scCrumbleCol.surfaceSound==SurfaceSoundType.ss_Rock)
					{
						soundFx.PlaySFX(1);
					}
					else if(scCrumbleCol.surfaceSound==SurfaceSoundType.ss_Wood)
					{
						soundFx.PlaySFX(2);
					}
					else if(scCrumbleCol.surfaceSound==SurfaceSoundType.ss_Explosive)
					{
						soundFx.PlaySFX(3);
					}
				}
			}
			if(!detonated && !environmental )
			{
				soundFx.PlaySFX(0);
				detonated = true;
				//make the emitter
            	GameObject ex_em = Instantiate(explosionEmitter.gameObject) as GameObject;
            	ex_em.transform.position = transform.position;
            	ex_em.active = true;
            	ex_em.particleEmitter.Emit(50);
				Vector3 targetLocation = transform.position;
				
				// multiplier 1 leaves the blast radius and force at explosionRadius and power.
				float multiplier = 1.0f;
				
				if(hitEffect!=null)
				{
					scrParticleEffect effect=hitEffect.GetFreeEffect();
					effect.gameObject.active=true;
					effect.targetPos=transform.position;
					effect.TriggerEffect(gameObject);
				}
				
				Collider[] hitColliders = Physics.OverlapSphere(targetLocation, explosionRadius * multiplier);
				foreach(Collider hit in hitColliders)
				{
					if (!hit)
						continue;
						
					if((scCrumbleCol = hit.gameObject.GetComponent("scrCrumble3") as scrCrumble3) != null)
					{
						int si = scCrumbleCol.doCollision(power * multiplier, tower, tower.floater, puType);
						if(si>0)
						{
							if(tower==scCrumbleCol.tower)
							{
								si = -si / 2;
							}
							else
							{
								si *= 2;
							}
							si = tower.AddPoints(si, 1);
							if(si>0)
							{
                   				tower.floater.NewScoreFloater(transform.position, si, tower.orbitCam.gameCamera);
							}
						}
	           			didDetonate = true;
					}
					// Force reaches any rigidbody in range, crumble or not, with an upward
					// modifier of 3.
					if(hit.rigidbody)
					{
						hit.rigidbody.AddExplosionForce(power * multiplier, targetLocation, explosionRadius * multiplier, 3.0F);
					}
				}
			}
			// Destruction happens even after a repeat or environmental contact, as long as the
			// contact is not with the player.
			if (destroyBullet)
			{
				gameObject.SetActiveRecursively(false);
				Destroy(gameObject, 1.0f);
			}
		}
		if (didDetonate)
		{
			// Reported only when a weapon is set; with no weapon, hasHitTarget stays unchanged
			// here.
			if(hasHitTarget != true)
			{
				if(weapon!=null)
				{
					weapon.WeaponHit();
					hasHitTarget = true;
				}
			}
		}
	}
}
