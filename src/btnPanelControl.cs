using UnityEngine;

/// <summary>
/// A button that does its panel control when it is released.
/// </summary>
public class btnPanelControl : scrPanelControl {
	public void OnMouseUp() {
		DoPanelControl();
	}
}
