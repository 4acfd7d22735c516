using UnityEngine;

/// <summary>
/// Component with no behaviour yet; attaching it has no effect.
/// </summary>
public class scrSwipeBehaviour : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
