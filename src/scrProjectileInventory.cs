using UnityEngine;

/// <summary>
/// The player's shot inventory on the HUD.
/// </summary>
public class scrProjectileInventory : MonoBehaviour {
	public void HideInventory() {
		gameObject.SetActiveRecursively(false);
	}
}
