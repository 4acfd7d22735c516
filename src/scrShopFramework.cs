using UnityEngine;

/// <summary>
/// The shop's purse: coins are saved in the settings.
/// </summary>
public class scrShopFramework : MonoBehaviour {
	public static void AddCoins(int coins) {
		PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins", 0) + coins);
		PlayerPrefs.Save();
	}
}
