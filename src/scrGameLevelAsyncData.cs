using UnityEngine;

/// <summary>
/// Marks a level button that can be played as an online turn-based match.
/// </summary>
public class scrGameLevelAsyncData : MonoBehaviour {
}
