using UnityEngine;

/// <summary>
/// An on-screen stick: its position (-1 to 1 each way), whether it changed since it was last sent
/// (dirty) and whether it was tapped (didTap).
/// </summary>
public class scrJoystick : MonoBehaviour {
	public Vector2 position;
	public bool dirty;
	public int didTap;
	
	public void SetTarget(Vector2 target, int tap) {
		position = target;
		didTap = tap;
		dirty = true;
	}
}
