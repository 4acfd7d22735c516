/*
 * When another object with the enemy tag enters the trigger and both that object and goMyself
 * still have lives, each receives a collision of 1000 against the other's tower using the
 * configured power-up type.
 */
using UnityEngine;

public class scrTriggerUnitCollision : MonoBehaviour {

	public GameObject goMyself;
	public string enemyTag;
	public PowerUpType puType;
	
	protected scrCrumble3 crMyself;
	protected scrCrumble3 crTarget;
	
	// Use this for initialization
	void Start () {
		if ( goMyself != null ) {
			crMyself = goMyself.GetComponent<scrCrumble3>();
		}
	}
	
	
	void OnTriggerEnter ( Collider other )
	{
		if ( other.gameObject != goMyself && other.gameObject.tag == enemyTag )
		{
			if ( crMyself.lives <= 0 ) {
				return;
			}
			
			crTarget = other.gameObject.GetComponent<scrCrumble3>();
			if ( crTarget != null && crTarget.lives > 0 ) {
				crMyself.doCollision( 1000, crTarget.tower, null, puType );
				crTarget.doCollision( 1000, crMyself.tower, null, puType );
			}
		}
	}
}
