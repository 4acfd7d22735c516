using UnityEngine;

/// <summary>
/// Shows the gory or the clean version of its models, as the saved "gore" setting says (on by default).
/// </summary>
public class scrGoreSwapper : MonoBehaviour {
	public GameObject[] goreModels;
	public GameObject[] cleanModels;
	
	public void TestGore() {
		bool gore = PlayerPrefs.GetInt("gore", 1) == 1;
		foreach (GameObject go in goreModels) {
			go.SetActiveRecursively(gore);
		}
		foreach (GameObject go in cleanModels) {
			go.SetActiveRecursively(!gore);
		}
	}
}
