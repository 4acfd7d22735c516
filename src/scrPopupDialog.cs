using UnityEngine;

/// <summary>
/// A message box with a title and a text.
/// </summary>
public class scrPopupDialog : MonoBehaviour {
	public SpriteText titleLabel;
	public SpriteText messageLabel;
	
	public void ShowDialog(string title, string message, bool okOnly) {
		gameObject.SetActiveRecursively(true);
		titleLabel.Text = title;
		messageLabel.Text = message;
	}
}
