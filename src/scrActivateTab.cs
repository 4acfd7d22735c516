/*
 * Each time this object is enabled, turns the linked panel tab on by setting its Value to true.
 */
using UnityEngine;

public class scrActivateTab : MonoBehaviour
{
	public UIPanelTab tabButton;

	void OnEnable()
	{
		tabButton.Value=true;
	}
}
