/*
 * Formats scores with thousands separators and wraps Game Center calls for sign-in, leaderboards
 * and achievements, and it also opens a web page. Start attempts sign-in only on iPhone, only when
 * gcLogin is set, and only when the stored refusal flag in PlayerPrefs is zero. ShowLeaderboard
 * writes that flag back to zero, so later Starts try again. SetAchievement and ShowLorriTec each
 * choose their path by the running platform.
 */
using UnityEngine;

public class scrScoreKeeper : MonoBehaviour {
    public bool gcLogin = true;
    
    /// <summary>
    /// Builds the string from the low end in three-digit groups and zero-pads every group except
    /// the highest. Example 1005020: c=20 gives ",020", c=5 gives ",005,020", then 1 gives
    /// "1,005,020". A negative score skips the loop and yields an empty string.
    /// </summary>
    public static string FormatScore(int score) {
        if (score == 0) {
            return "0";
        }

        string r = string.Empty;
        for (; score > 0; score /= 1000) {
            int c = score % 1000;
            if (score < 1000) {
                r = c + r;
                continue;
            }
            if (c < 10) {
                r = ",00" + c + r;
                continue;
            }
            if (c < 100) {
                r = ",0" + c + r;
                continue;
            }
            r = "," + c + r;
        }
        return r;

    }

	// Use this for initialization
	void Start () {
        if(gcLogin) {
            // GetInt returns 0 for a missing key, so sign-in is attempted unless the flag was
            // stored as nonzero.
            if(PlayerPrefs.GetInt("player.refused.gamecenter", 0) == 0) {
                if(Application.platform == RuntimePlatform.IPhonePlayer) {
                    if(GameCenterBinding.isGameCenterAvailable()) {
                        if(!GameCenterBinding.isPlayerAuthenticated()) {
                            GameCenterBinding.authenticateLocalPlayer();
                        }
                    }
                }
            }
        }
	}

    public void ShowLeaderboard() {
        // Resetting the flag turns the automatic sign-in attempt in Start back on.
        PlayerPrefs.SetInt("player.refused.gamecenter", 0);
        if(GameCenterBinding.isGameCenterAvailable()) {
            if(!GameCenterBinding.isPlayerAuthenticated()){
                GameCenterBinding.authenticateLocalPlayer();
            }
            GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope.AllTime, "siegecraft.tutorial.01");
        }
    }

    public void SetAchievement(string key) {
        if(Application.platform == RuntimePlatform.IPhonePlayer) {
            if(GameCenterBinding.isGameCenterAvailable()) {
                if(!GameCenterBinding.isPlayerAuthenticated()){
                    GameCenterBinding.authenticateLocalPlayer();
                }
                // Passes 100.0 as the progress for the key every time it is called.
                GameCenterBinding.reportAchievement(key, 100.0f);
            }
        }
    }

    public void ShowLorriTec() {
        if(Application.platform == RuntimePlatform.IPhonePlayer) {
            EtceteraBinding.showWebPage( "http://studio.example/wordpress/other-games/" );
        }
        else {
            Application.OpenURL("http://studio.example/wordpress/other-games/");
        }
    }
}
