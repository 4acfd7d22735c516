using UnityEngine;

/// <summary>
/// Marks a decal left on the ground; the game manager clears them before a level loads.
/// </summary>
public class scrGroundSplatter : MonoBehaviour {
}
