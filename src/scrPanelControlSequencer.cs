using System.Collections;
using UnityEngine;

/// <summary>
/// Runs its panel controls in order, each after its delay in game seconds.
/// </summary>
public class scrPanelControlSequencer : MonoBehaviour {
	public scrPanelControl[] controls;
	public float[] delays;
	
	public void TriggerSequence() {
		StartCoroutine(RunSequence());
	}
	
	IEnumerator RunSequence() {
		for (int i = 0; i < controls.Length; i++) {
			if (i < delays.Length && delays[i] > 0.0f) {
				yield return new WaitForSeconds(delays[i]);
			}
			controls[i].DoPanelControl();
		}
	}
}
