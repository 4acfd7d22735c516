/*
 * Starts fights between a defender and enemy units inside this trigger. The defender is goMyself
 * or, when crMyselfGroup has entries, a random member of the group. crTarget remembers the current
 * opponent and is replaced only when it is unset or at zero lives. needToControlEnemy also orders
 * the enemy to attack back. Stay frames re-pick a dead defender and retarget a dead opponent, so
 * fights keep going while units remain inside.
 */
using UnityEngine;

public class scrTriggerUnitAttack : MonoBehaviour {

    public UIProgressBar pbMyHealth;
    public GameObject goMyself;
    protected Interaction_Patrol ipMyself;
    protected scrCrumble3 crMyself;
    protected Interaction_Patrol ipTarget;
    protected scrCrumble3 crTarget;
    public scrCrumble3[] crMyselfGroup;
    public string enemyTag;
    public bool needToControlEnemy;
    public float attackChanceOverride;
    public bool iCanFight = true;
    public bool overrideMyself = true;

    // Use this for initialization
    void Start () {
        // Without goMyself, ipMyself and crMyself stay null until a group pick fills them.
        if(goMyself != null) {
            ipMyself = goMyself.GetComponent<Interaction_Patrol>();
            crMyself = goMyself.GetComponent<scrCrumble3>();
        }
    }

    void OnTriggerEnter(Collider other) {
        // Skips the defender's own collider.
        if(other.gameObject != goMyself) {
            if(other.gameObject.tag == enemyTag)
            {
                if(crMyselfGroup.Length > 0) {
                    // Scaling by Length - 0.01 keeps the index in range even when Random.value is
                    // 1: with Length 3, 1.0 × 2.99 floors to 2. On entry the defender is re-picked
                    // every time, even if the current one is alive.
                    crMyself = crMyselfGroup[Mathf.FloorToInt(Random.value * (crMyselfGroup.Length - 0.01f))];
                    if(crMyself != null) {
                        goMyself = crMyself.gameObject;
                        ipMyself = crMyself.GetComponent<Interaction_Patrol>();
                    }
                }
                // A missing or dead defender starts no fight.
                if (crMyself == null || crMyself.lives <= 0) {
                    return;
                }
                scrCrumble3 cr = other.gameObject.GetComponent<scrCrumble3>();
                // The opponent is replaced only when unset or at exactly zero lives. Otherwise the
                // defender keeps its current fight.
                if((crTarget != null && crTarget.lives == 0) || crTarget == null) {
                    crTarget = cr;
                    ipTarget = other.gameObject.GetComponent<Interaction_Patrol>();
                    if(iCanFight) {
                        // The override changes the defender's attack chance only when positive and
                        // overrideMyself is set. The enemy's chance changes whenever the override
                        // is positive.
                        if(attackChanceOverride > 0.0f && overrideMyself) {
                            ipMyself.m_attackChance = attackChanceOverride;
                        }
                        ipMyself.Attack(crTarget);
                    }
                }
                // The counterattack runs on every enemy entry, even when crTarget was not
                // replaced.
                if(needToControlEnemy && cr != null) {
                    if(cr.lives > 0) {
                        Interaction_Patrol ip = other.gameObject.GetComponent<Interaction_Patrol>();
                        if(ip != null) {
                            if(crMyself.lives > 0) {
                                if(attackChanceOverride > 0.0f) {
                                    ip.m_attackChance = attackChanceOverride;
                                }
                                ip.Attack(crMyself);
                            }
                        }
                    }
                }
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if(other.gameObject != goMyself) {
            if(other.gameObject.tag == enemyTag)
            {
                // A dead or missing defender is swapped before any targeting happens on this
                // frame.
                if((crMyself != null && crMyself.lives <= 0) || crMyself == null) {
                    if(crMyselfGroup.Length > 0) {
                        crMyself = crMyselfGroup[Mathf.FloorToInt(Random.value * (crMyselfGroup.Length - 0.01f))];
                        if(crMyself != null) {
                            goMyself = crMyself.gameObject;
                            ipMyself = crMyself.GetComponent<Interaction_Patrol>();
                        }
                        // Clearing crTarget after a new defender is picked makes a later stay
                        // frame assign it a fresh opponent.
                        if(crMyself != null) {
                            crTarget = null;
                        }
                    }
                }
                else if((crTarget != null && crTarget.lives == 0) || crTarget == null) {
                    crTarget = other.gameObject.GetComponent<scrCrumble3>();
                    ipTarget = other.gameObject.GetComponent<Interaction_Patrol>();
                    if(iCanFight) {
                        if(attackChanceOverride > 0.0f && overrideMyself) {
                            ipMyself.m_attackChance = attackChanceOverride;
                        }
                        ipMyself.Attack(crTarget);
                    }
                    // Here the counterattack happens only when a new target was just taken, and
                    // the enemy's own lives are not checked.
                    if(needToControlEnemy) {
                        if(ipTarget != null) {
                            if(crMyself.lives > 0) {
                                if(attackChanceOverride > 0.0f) {
                                    ipTarget.m_attackChance = attackChanceOverride;
                                }
                                ipTarget.Attack(crMyself);
                            }
                        }
                    }
                }
            }
        }
    }
}
