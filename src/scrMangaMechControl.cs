using UnityEngine;

/// <summary>
/// A mech that launches rockets at its target, one after another.
/// </summary>
public class scrMangaMechControl : MonoBehaviour {
	public scrRocket rocket;
	public Transform target;
	public float rocketInterval = 0.2f;
	
	public void SetRocketTaps(int taps) {
		for (int i = 0; i < taps; i++) {
			GameObject go = Instantiate(rocket.gameObject, transform.position + Vector3.up, Quaternion.identity) as GameObject;
			scrRocket launched = go.GetComponent<scrRocket>();
			launched.targetLock = target;
			launched.fireDelay = rocketInterval * (i + 1);
			launched.thrustDir = Vector3.up;
		}
	}
}
