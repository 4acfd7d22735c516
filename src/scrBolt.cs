/*
 * Handles a bolt projectile built on scrProjectile. Start, Shoot and Update hand off to the base
 * MyStart, MyShoot and MyUpdate. On contact with a collider that is not the player, it scores
 * crumble hits for its tower, plays a surface sound and spawns an explosion emitter. A bolt that
 * stays inside a Stickable trigger long enough becomes dead and loses its rigidbody, so it stays
 * stuck. With the red power-up, the first crumble contact also blasts a sphere three times
 * explosionRadius.
 */
using UnityEngine;

public class scrBolt : scrProjectile
{
	/// <summary>
	/// hasHit limits the red area blast to the first crumble contact.
	/// </summary>
	private bool hasHit;
	// Use this for initialization
	void Start () 
	{
		MyStart();
		hasHit = false;
	}
	
	void OnTriggerStay(Collider other)
	{
		// sink counts OnTriggerStay calls; after more than 50 inside a Stickable collider, the
		// bolt is marked dead and its rigidbody is removed so it stops moving.
		++sink;
		
		if (sink > 50 && other.gameObject.tag == "Stickable")
		{
			dead = true;
			Destroy(rigidbody);
		}
	}
	
	public override void Shoot()
	{
		MyShoot();
	}
	
	void OnTriggerEnter (Collider other)
	{
        scrCrumble3	scCrumbleCol;
		// A dead (stuck) bolt and Player-tagged colliders are ignored; any other contact marks the
		// bolt dying.
		if (!dead && other.gameObject.tag != "Player")
		{
			dying = true;
			if(other.GetComponent<scrPowerUp>()!=null)
			{
				// WeaponHit is guarded by hasHitTarget, so a power-up touch or a scoring crumble
				// hit reports it at most once.
				if(hasHitTarget != true)
				{
					weapon.WeaponHit();
				}
				hasHitTarget = true;
			}
			if((scCrumbleCol = other.gameObject.GetComponent("scrCrumble3") as scrCrumble3) != null)
			{
	           	int scoreIncrease=scCrumbleCol.doCollision(rigidbody.velocity.magnitude,collider.bounds.center, tower, tower.floater, puType);
                if(scoreIncrease>0)
				{
					if(tower==scCrumbleCol.tower)
					{
						// Hitting a crumble owned by the firing tower costs half the points, so 10
						// becomes -5; foreign crumbles score at face value on a direct hit.
						scoreIncrease = -scoreIncrease / 2;
					}
					scoreIncrease = tower.AddPoints(scoreIncrease, 0);
					if(scoreIncrease>0)
					{
                    	tower.floater.NewScoreFloater(collider.bounds.center, scoreIncrease, tower.orbitCam.gameCamera);
					}
                    if(hasHitTarget != true)
                    {
						weapon.WeaponHit();
					}
                    hasHitTarget = true;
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
					detonated = true;
					//make the emitter
                    GameObject ex_em = Instantiate(explosionEmitter.gameObject) as GameObject;
                    ex_em.transform.position = collider.bounds.center;
                    ex_em.active = true;
                    ex_em.particleEmitter.Emit(50);
				}
				if (!hasHit)//should only work the first time we hit, then none of this shizzle runs agian
				{
					hasHit = true;
					if (puType == PowerUpType.pu_Red)
					{
						Vector3 targetLocation = transform.position;
	
						float multiplier = 3.0f;
						// Every collider within three times explosionRadius is checked; only those
						// with rigidbodies take damage or force.
						Collider[] hitColliders = Physics.OverlapSphere(targetLocation, explosionRadius * multiplier);
						foreach(Collider hit in hitColliders)
						{
							if (!hit)
								continue;
							if(hit.rigidbody)
							{
								if((scCrumbleCol = hit.gameObject.GetComponent("scrCrumble3") as scrCrumble3) != null)
								{
									int points = scCrumbleCol.doCollision(power * multiplier, tower, tower.floater, puType);
									if(points>0)
									{
										if(tower==scCrumbleCol.tower)
										{
											// In the blast, own-tower hits are halved and negated
											// and others doubled, so 10 becomes -5 or 20.
											points = -points / 2;
										}
										else
										{
											points = points * 2;
										}
										points = tower.AddPoints(points, 0);
										if(points>0)
										{
					                    	tower.floater.NewScoreFloater(transform.position, points, tower.orbitCam.gameCamera);
										}
									}
		                       		detonated = true;
								}
								hit.rigidbody.AddExplosionForce(power * multiplier, targetLocation, explosionRadius * multiplier, 3.0F);
							}
						}
					}
				}
			}
			else
			{
				// Non-crumble contacts only mark the bolt detonated, with no score, sound or
				// emitter.
				if (!detonated)
					detonated = true;
			}
		}
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		MyUpdate();
	}
}
