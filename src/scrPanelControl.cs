using UnityEngine;

/// <summary>
/// Brings its panel in through its manager; without a panel it dismisses the manager's current one.
/// </summary>
public class scrPanelControl : MonoBehaviour {
	public UIPanelManager panelManager;
	public UIPanel panel;
	
	public void DoPanelControl() {
		if (panel != null) {
			panelManager.BringIn(panel);
		} else {
			panelManager.Dismiss();
		}
	}
}
