using UnityEngine;

/// <summary>
/// A breakable piece. A hit of at least strength takes one life for each whole strength in its force,
/// up to the lives left, so a force many times the strength takes them all at once. Each life taken is
/// worth points, which the hit returns for its shooter to score. A piece with no lives left crumbles:
/// it no longer stops shots.
/// </summary>
public class scrCrumble3 : MonoBehaviour {
	public int lives = 1;
	public scrTowerBehaviour tower;
	public SurfaceSoundType surfaceSound;
	public float strength = 10.0f;
	public int points = 10;
	
	public int doCollision(float force, Vector3 hitPos, scrTowerBehaviour attacker, scrSpriteTextFloater floater, PowerUpType puType) {
		return doCollision(force, attacker, floater, puType);
	}
	
	public int doCollision(float force, scrTowerBehaviour attacker, scrSpriteTextFloater floater, PowerUpType puType) {
		if (lives <= 0 || force < strength) {
			return 0;
		}
		int taken = Mathf.Min(lives, Mathf.FloorToInt(force / strength));
		lives -= taken;
		if (lives == 0 && collider != null) {
			collider.enabled = false;
		}
		return taken * points;
	}
}
