using UnityEngine;

/// <summary>
/// A team's weapon and the player's control of it. SetTarget aims; a shot clones the projectile, sends
/// it on a path that comes down on the target after flightTime, counts the shot and spends one of the
/// team's ammo. The last target and whether it was a shot stay marked (dirty) for a remote controller to
/// send on. After EndControl all input is ignored.
/// </summary>
public class scrCatapultBehaviour : MonoBehaviour {
	public scrTowerBehaviour tower;
	public scrProjectile projectile;
	public float flightTime = 1.5f;
	public Vector3 weaponTarget;
	public bool dirty;
	public bool didShoot;
	
	protected bool ended;
	
	/// <summary>
	/// The team hands the weapon to its player as the level starts: input counts again and the loading
	/// screen comes down.
	/// </summary>
	public void StartControl() {
		ended = false;
		scrGameSetup setup = FindObjectOfType(typeof(scrGameSetup)) as scrGameSetup;
		if (setup != null) {
			setup.RemoveLoadingScreen();
		}
	}
	
	public void SetTarget(Vector3 target, bool shoot) {
		if (ended) {
			return;
		}
		weaponTarget = target;
		dirty = true;
		if (shoot) {
			didShoot = true;
			Fire();
		}
	}
	
	public void WeaponHit() {
		if (tower != null) {
			tower.hits++;
		}
	}
	
	public void EndControl() {
		ended = true;
	}
	
	protected void Fire() {
		if (projectile == null || (tower != null && tower.ammo <= 0)) {
			return;
		}
		GameObject shot = Instantiate(projectile.gameObject, transform.position, Quaternion.identity) as GameObject;
		scrProjectile proj = shot.GetComponent<scrProjectile>();
		proj.tower = tower;
		proj.weapon = this;
		Vector3 toTarget = weaponTarget - transform.position;
		shot.transform.forward = toTarget;
		// the launch velocity that falls onto the target after flightTime
		shot.rigidbody.velocity = toTarget / flightTime - Physics.gravity * (0.5f * flightTime);
		proj.Shoot();
		if (tower != null) {
			tower.shots++;
			tower.ammo--;
		}
	}
}
