/*
 * Replaces the listed material slots on this object's mesh renderer with one material, then
 * assigns the array back so the renderer uses it.
 */
using UnityEngine;

public class scrGoldWeaponMaterialSwapper : MonoBehaviour {
	public int[] swapThisMaterialIndex;
	public Material toThisMaterial;

	void Start () {
	
	}
	
	public void Swap () {
		MeshRenderer thisRenderer = GetComponent<MeshRenderer>();
		
		if (thisRenderer != null) {		
			Material[] materials = thisRenderer.materials;
			foreach( int i in swapThisMaterialIndex) {
				materials[i] = toThisMaterial;
			}
			
			thisRenderer.materials = materials;
		}
	}
}
