/*
 * A projectile that keeps its nose along its velocity while rolling about that axis, and that is
 * removed on its first contact with anything not tagged Player. Before removal, HandleContact
 * scores a direct hit on a scrCrumble3 object. Then, once and only for non-environmental shots, it
 * plays a sound, emits particles, damages crumble objects and pushes rigidbodies within
 * explosionRadius, and freezes patrols within freezeRadius. Freezing pauses each patrol, queues
 * its resume after freezeDuration, and places a freezeMesh copy and an optional freeze effect at
 * it. Points follow one rule at every site: halved and negated against the own tower, doubled
 * otherwise.
 */
using UnityEngine;

public class scrBulletIceball : scrProjectile
{
	protected Vector3 originScale;
	protected bool didDetonate;
    protected float originY;

	public bool environmental;
    public scrParticleEffectManager freezeEffect;
    public GameObject freezeMesh;
    public float freezeRadius, freezeDuration;
    private float spinRot;

	void Start()
	{
		originScale = transform.localScale;
		originY = transform.position.y;
		MyStart();
	}

	public override void Shoot()
	{
		MyShoot();
	}

	void Update()
	{
        // The facing is rebuilt from the velocity each frame, so the roll applied next uses the
        // total spinRot. That total grows by 0.07 per frame, which gives a steady roll rather than
        // an accelerating one.
        transform.forward = rigidbody.velocity;
        transform.RotateAround(transform.forward, spinRot);
        spinRot += 0.07f;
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

    private void HandleContact(GameObject other)
    {
        didDetonate = false;
        if (other.tag != "Player")
        {
            // Non-environmental shots raise the dying flag as soon as they touch something, before
            // any scoring.
            if(!environmental)
                dying = true;

            if (other.GetComponent<scrPowerUp>() != null)
            {
                if (!hasHitTarget)
                {
                    if (weapon != null)
                        weapon.WeaponHit();
                    hasHitTarget = true;
                }
            }

            scrCrumble3 crumb;
            if ((crumb = other.GetComponent("scrCrumble3") as scrCrumble3) != null)
            {
                int points = crumb.doCollision(rigidbody.velocity.magnitude, collider.bounds.center, tower, tower.floater, puType);
                if (points > 0)
                {
                    // Example: 9 points on the own tower become -4 after integer division; on
                    // another tower they become 18.
                    if (tower == crumb.tower)
                        points = -points / 2;
                    else
                        points *= 2;
                    points = tower.AddPoints(points, 1);
                    if (points > 0)
                    {
                        tower.floater.NewScoreFloater(transform.position, points, tower.orbitCam.gameCamera);
                    }
                    didDetonate = true;
                    if (crumb.surfaceSound == SurfaceSoundType.ss_Rock)
                        soundFx.PlaySFX(1);
                    else if (crumb.surfaceSound == SurfaceSoundType.ss_Wood)
                        soundFx.PlaySFX(2);
                    else if (crumb.surfaceSound == SurfaceSoundType.ss_Explosive)
                        soundFx.PlaySFX(3);
                }
            }

            // Environmental shots skip this whole block but are still deactivated and destroyed
            // below.
            if (!detonated && !environmental)
            {
                soundFx.PlaySFX(0);
                detonated = true;

                GameObject go = Instantiate(explosionEmitter.gameObject) as GameObject;
                go.transform.position = transform.position;
                go.active = true;
                go.particleEmitter.Emit(50);

                float multiplier = 1;
                Vector3 v3Center = transform.position;
                if (hitEffect != null)
                {
                    scrParticleEffect effect = hitEffect.GetFreeEffect();
                    effect.gameObject.active = true;
                    effect.targetPos = transform.position;
                    effect.TriggerEffect(gameObject);
                }

                Collider[] colliders = Physics.OverlapSphere(v3Center, explosionRadius * multiplier);
                foreach (Collider c in colliders)
                {
                    if (!c)
                        continue;

                    if ((crumb = c.gameObject.GetComponent("scrCrumble3") as scrCrumble3) != null)
                    {
                        int points = crumb.doCollision(power * multiplier, tower, tower.floater, puType);
                        if (points > 0)
                        {
                            if (tower == crumb.tower)
                                points = -points / 2;
                            else
                                points *= 2;
                            points = tower.AddPoints(points, 1);
                            if (points > 0)
                            {
                                tower.floater.NewScoreFloater(transform.position, points, tower.orbitCam.gameCamera);
                            }
                        }
                        didDetonate = true;
                    }

                    if (c.rigidbody)
                    {
                        // The push applies to every rigidbody in range, crumble or not, with an
                        // upward modifier of 3.
                        c.rigidbody.AddExplosionForce(power * multiplier, v3Center, explosionRadius * multiplier, 3);
                    }
                }

                // The freeze uses its own radius, separate from explosionRadius, and only affects
                // colliders that have both a rigidbody and an Interaction_Patrol component.
                colliders = Physics.OverlapSphere(v3Center, freezeRadius);
                Interaction_Patrol patrol;
                foreach (Collider c in colliders)
                {
                    if (!c)
                        continue;

                    if (c.rigidbody)
                    {
                        if ((patrol = c.gameObject.GetComponent("Interaction_Patrol") as Interaction_Patrol) != null)
                        {
                            // Each patrol is paused now and its resume is queued, so it moves
                            // again after freezeDuration seconds.
                            patrol.PausePatrol(true);
                            patrol.PausePatrolDelayed(false, freezeDuration);
                            GameObject go2 = Instantiate(freezeMesh, c.transform.position, Quaternion.identity) as GameObject;
                            go2.transform.Rotate(0, Random.value * 360.0f, 0);
                            // The mesh is sized to the target: a collider with extents (1, 1, 1)
                            // gives a scale of about 1.73.
                            float effectScale = c.bounds.extents.magnitude;
                            go2.transform.localScale = Vector3.one * effectScale;

                            if (freezeEffect != null)
                            {
                                scrParticleEffect effect = freezeEffect.GetFreeEffect();
                                effect.gameObject.active = true;
                                effect.targetPos = go2.transform.position;
                                effect.TriggerEffect(gameObject);
                            }
                        }
                    }
                }
            }
            // Deactivation and a one-second delayed destroy happen on every non-Player contact,
            // environmental or not.
            gameObject.SetActiveRecursively(false);
            Destroy(gameObject, 1.0f);
        }

        // This reports at most one WeaponHit per projectile, guarded by hasHitTarget; didDetonate
        // is true when any crumble was struck.
        if (didDetonate && !hasHitTarget && weapon != null)
        {
            weapon.WeaponHit();
            hasHitTarget = true;
        }
	}
}
