/*
 * A projectile that, on its first contact with anything not tagged Player, scores a direct hit on
 * a scrCrumble3 object, bursts once in an area and scatters copies of effectMesh on the ground. It
 * then stays on as an invisible object that damages nearby patrol targets on a timer.
 * HandleContact runs the burst and sets the shared detonated flag. Update watches that flag, runs
 * numberOfTicks damage ticks, then deactivates the object and destroys it a second later. Every
 * scoring site handles positive points from doCollision the same way: halved and negated against
 * the projectile's own tower, doubled otherwise, then passed through tower.AddPoints.
 */
using UnityEngine;

public class scrBulletGreenDotWithMesh : scrProjectile
{
	protected Vector3 originScale;
	protected bool didDetonate;
    protected float originY;

	public bool environmental;
    public float tickLength = 3;
    public int numberOfTicks = 3;
    public int damagePerTick = 1;
    public float damageRadius = 6.0f;
    public float damageChance = 0.5f;
    public GameObject effectMesh;
    public int numMeshes;

    protected bool stationary;
    protected float currTickTime;

	void Start()
	{
        originScale = transform.localScale;
        originY = transform.position.y;
        // The timer starts full, so the first tick fires on the first Update after detonation,
        // because any positive frame time pushes it past tickLength. Later ticks come every
        // tickLength seconds.
        currTickTime = tickLength;

		MyStart();
	}

	public override void Shoot()
	{
        // The torque comes from the launch orientation, taken before the facing is replaced by a
        // random direction.
        rigidbody.AddTorque((Vector3.Cross(transform.forward, transform.up) * (-20)));
        transform.forward = Random.onUnitSphere;
		MyShoot();
	}

	void Update()
	{
        if (detonated)
        {
            currTickTime += sTK.f_deltaTime;
            if(currTickTime > tickLength)
            {
                // At most one tick runs per frame, and any time beyond tickLength is dropped.
                currTickTime = 0;

                Collider[] colliders = Physics.OverlapSphere(transform.position, damageRadius);
                scrCrumble3 crumb;
                foreach(Collider c in colliders)
                {
                    if (!c)
                        continue;

                    if (c.rigidbody)
                    {
                        // Each collider with a rigidbody rolls separately, so with damageChance
                        // 0.5 roughly half of them are hit on a given tick.
                        if (Random.value < damageChance)
                        {
                            if ((crumb = c.gameObject.GetComponent("scrCrumble3") as scrCrumble3) != null)
                            {
                                // Tick damage reaches only crumble objects that also carry
                                // Interaction_Patrol. It uses the overload without a hit point and
                                // applies damagePerTick.
                                if (c.gameObject.GetComponent("Interaction_Patrol") != null)
                                {
                                    int points = crumb.doCollision(damagePerTick, tower, tower.floater, puType);
                                    if (points > 0)
                                    {
                                        // Example: 7 points against the own tower become -7/2 = -3
                                        // under integer division; 7 points against another tower
                                        // become 14.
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
                                }
                            }
                        }
                    }
                }

                numberOfTicks--;
                // The count is checked after the decrement, so a starting value of zero or less
                // still gives one tick before removal.
                if (numberOfTicks <= 0)
                {
                    gameObject.SetActiveRecursively(false);
                    Destroy(gameObject, 1.0f);
                }
            }
        }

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

    /// <summary>
    /// Called from both the collision and trigger callbacks. didDetonate is reset for each contact
    /// and records whether any crumble was struck, which decides the weapon hit report at the end.
    /// </summary>
    private void HandleContact(GameObject other)
    {
        didDetonate = false;
        if (other.tag != "Player")
        {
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
                // The speed is read here while the rigidbody still exists; it is destroyed at the
                // end of this same branch.
                int points = crumb.doCollision(rigidbody.velocity.magnitude, collider.bounds.center, tower, tower.floater, puType);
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
                    didDetonate = true;
                    // Only rock, wood and explosive surfaces play a sound; other surface types are
                    // silent.
                    if (crumb.surfaceSound == SurfaceSoundType.ss_Rock)
                        soundFx.PlaySFX(1);
                    else if (crumb.surfaceSound == SurfaceSoundType.ss_Wood)
                        soundFx.PlaySFX(2);
                    else if (crumb.surfaceSound == SurfaceSoundType.ss_Explosive)
                        soundFx.PlaySFX(3);
                }
            }

            // The burst runs once per projectile and never for environmental shots. Those still
            // lose their rigidbody and scale below.
            if (!detonated && !environmental)
            {
                detonated = true;

                GameObject go = Instantiate(explosionEmitter.gameObject) as GameObject;
                go.transform.position = transform.position;
                go.active = true;
                go.particleEmitter.Emit(50);

                // multiplier scales both the burst radius and the damage power; at 1 both pass
                // through unchanged.
                float multiplier = 1;
                Vector3 v3Center = transform.position;
                if (hitEffect != null)
                {
                    scrParticleEffect effect = hitEffect.GetFreeEffect();
                    effect.gameObject.active = true;
                    effect.target = transform;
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
                        // Any crumble inside the radius counts as a hit for the weapon report,
                        // even when it scored nothing.
                        didDetonate = true;
                    }
                }

                for(int i=0;i<numMeshes;i++)
                {
                    // Each attempt picks a random point within damageRadius of the centre and sets
                    // it 2 units above the centre's height. It then casts 5 units straight down
                    // against layers 12 and 17 only. Misses spawn nothing, so fewer than numMeshes
                    // copies may appear, each with a random yaw and a uniform scale from 0.2 to 2.
                    Vector3 v3newPos = Random.insideUnitSphere * damageRadius;
                    v3newPos.y = 2.0f;
                    v3newPos += v3Center;
                    RaycastHit hit = new RaycastHit();
                    if(Physics.Raycast(v3newPos, -Vector3.up, out hit, 5.0f, (1 << 12) | (1 << 17)))
                    {
                        GameObject go2 = Instantiate(effectMesh, hit.point, Quaternion.identity) as GameObject;
                        go2.transform.Rotate(0,Random.value*360.0f,0);
                        float fScale = Random.Range(0.2f, 2.0f);
                        go2.transform.localScale = Vector3.one * fScale;
                    }
                }
            }
            // Losing physics and shrinking to zero scale leaves the object alive, so Update can
            // still run its damage ticks.
            Destroy(rigidbody);
            gameObject.transform.localScale = Vector3.zero;
        }

        // hasHitTarget keeps WeaponHit to at most one report per projectile across all contacts.
        if (didDetonate && !hasHitTarget && weapon != null)
        {
            weapon.WeaponHit();
            hasHitTarget = true;
        }
	}
}
