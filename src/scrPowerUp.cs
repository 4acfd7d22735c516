using UnityEngine;

/// <summary>
/// Marks a power-up pickup: a shot that touches it counts as a hit.
/// </summary>
public class scrPowerUp : MonoBehaviour {
}
