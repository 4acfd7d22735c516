using UnityEngine;

/// <summary>
/// A bar that shows CurrValue out of maxValue by the width of its bar.
/// </summary>
public class scrGui_BarGraph : MonoBehaviour {
	public Transform bar;
	public int maxValue = 1;
	
	public int CurrValue {
		set {
			bar.localScale = new Vector3((float)value / maxValue, 1.0f, 1.0f);
		}
	}
}
