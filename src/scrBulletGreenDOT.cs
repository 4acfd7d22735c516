/*
 * Handles a damage-over-time bullet built on scrProjectile. Contact handling mirrors scrBullet:
 * direct crumble hits score for the firing tower. The first non-environmental contact spawns an
 * emitter and a hit effect aimed at this bullet, and damages crumbles within explosionRadius. It
 * plays no impact sound, applies no blast force and is not destroyed on contact. Once detonated,
 * Update ticks every tickLength seconds; each tick may hurt nearby crumbles that have
 * Interaction_Patrol. After numberOfTicks ticks the bullet deactivates and is destroyed a second
 * later.
 */
using UnityEngine;
public class scrBulletGreenDOT : scrProjectile
{
	/// <summary>
	/// Defaults give a tick every 3 s, 3 ticks, 1 damage per tick, radius 6 and a 50% chance per
	/// collider.
	/// </summary>
	public float tickLength=3.0f;
	public int numberOfTicks=3;
	public int damagePerTick=1;
	public float damageRadius=6.0f;
	public float damageChance=0.5f;
	
	protected Vector3	originScale;
	protected bool		didDetonate;
	protected float		originY;
	
	public bool			environmental;
	protected bool		stationary;
	
	protected float 	currTickTime;
	
	// Use this for initialization
	void Start ()
	{
		originScale = transform.localScale;
		originY = transform.position.y;
		
		// Starting at tickLength makes the first tick fire on the first frame after detonation,
		// since any positive delta pushes the time past tickLength.
		currTickTime=tickLength;

		MyStart();
	}
	
	public override void Shoot()
	{
		rigidbody.AddTorque(Vector3.Cross(transform.forward, transform.up) * -20);
		transform.forward = Random.onUnitSphere;
		MyShoot();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Ticks only after a contact has set detonated.
		if(detonated)
		{
			currTickTime+=sTK.f_deltaTime;
			if(currTickTime>tickLength)
			{
				currTickTime=0.0f;
				
				Collider[] hitColliders=Physics.OverlapSphere(transform.position,damageRadius);
				scrCrumble3	scCrumbleCol;
				foreach(Collider hit in hitColliders)
				{
					if (!hit)
						continue;
						
					// Rolled separately for each collider, so every target in damageRadius has
					// damageChance to be hit each tick.
					if(hit.rigidbody && Random.value<damageChance)
					{
						// Only crumbles that also carry Interaction_Patrol take tick damage.
						if((scCrumbleCol=hit.gameObject.GetComponent("scrCrumble3") as scrCrumble3)!=null
							&& hit.gameObject.GetComponent("Interaction_Patrol")!=null)
						{
							// Tick scoring follows the blast rule: own tower halved and negated,
							// others doubled, so 1 point becomes 0 or 2.
							int si=scCrumbleCol.doCollision(damagePerTick,tower,tower.floater,puType);
							if(si>0)
							{
								if(tower==scCrumbleCol.tower)
								{
									si=-si/2;
								}
								else
								{
									si*=2;
								}
								si=tower.AddPoints(si,1);
								if(si>0)
								{
                  					tower.floater.NewScoreFloater(transform.position,si,tower.orbitCam.gameCamera);
								}
							}
						}
					}
				}
				// With the defaults, ticks land right after detonation and about 3 and 6 seconds
				// later; the third brings the count to 0 and removes the bullet.
				numberOfTicks--;
				if(numberOfTicks<=0)
				{
					gameObject.SetActiveRecursively(false);
					Destroy(gameObject, 1.0f);
				}
			}
		}
		// MyUpdate runs every frame, both before and after detonation.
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
		// didDetonate is reset on each contact; detonated persists, so the blast runs once.
		didDetonate = false;
		
		// Contact never sets dying here, unlike scrBullet.
		if(other.tag != "Player")
		{
				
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
			// Environmental bullets never detonate, so they never start ticking.
			if(!detonated && !environmental )
			{
				detonated = true;
				//make the emitter
            	GameObject ex_em = Instantiate(explosionEmitter.gameObject) as GameObject;
            	ex_em.transform.position = transform.position;
            	ex_em.active = true;
            	ex_em.particleEmitter.Emit(50);
				Vector3 targetLocation = transform.position;
				
				float multiplier = 1.0f;
				
				if(hitEffect!=null)
				{
					scrParticleEffect effect=hitEffect.GetFreeEffect();
					effect.gameObject.active=true;
					// The hit effect is given this bullet's transform as its target rather than a
					// fixed position.
					effect.target=transform;
					effect.TriggerEffect(gameObject);
				}
				
				// This blast only applies damage and scoring and pushes nothing.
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
				}
			}
		}
		// WeaponHit is reported only when a weapon is set and no hit has been recorded yet.
		if (didDetonate)
		{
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
