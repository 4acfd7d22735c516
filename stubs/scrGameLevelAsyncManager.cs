// Stand-in for the game's online turn-based match manager (not rebuilt: it runs matches through the
// platform's match service). It keeps the match state the scripts ask about; a held match is handed in
// by the host or a test, as the service would hand one over.
using UnityEngine;

public class scrGameLevelAsyncManager : MonoBehaviour
{
	public int myPlayerIndex;
	public GameLevelAsyncData heldMatch;

	protected static bool asyncActive;
	protected static bool shotInProgress;
	protected static bool matchInProgress;

	void Awake()
	{
		asyncActive = shotInProgress = matchInProgress = false;
	}

	public static bool IsAsyncActive() { return asyncActive; }
	public static bool IsShotInProgress() { return shotInProgress; }
	public static bool IsAsyncMatchInProgress() { return matchInProgress; }

	public static void SetGameBegun()
	{
	}

	public static void SetAsyncExited()
	{
		asyncActive = shotInProgress = matchInProgress = false;
	}

	public void StartAsyncGame(scrGameLevelAsyncData level)
	{
		asyncActive = matchInProgress = true;
		myPlayerIndex = 0;
	}

	public void ContinueAsyncGame(scrGameLevelAsyncData level)
	{
		asyncActive = matchInProgress = true;
	}

	public void SetupAsyncGameLayout(scrGameLevelLayout layout)
	{
		Debug.Log("async layout for player " + myPlayerIndex);
	}

	/// <summary>Continues the held match, else brings in the list of levels to start one on.</summary>
	public void FindGcAsyncGame()
	{
		scrGameSetup setup = FindObjectOfType(typeof(scrGameSetup)) as scrGameSetup;
		if (heldMatch != null)
		{
			setup.CompleteGameSetupAsync(heldMatch);
		}
		else
		{
			setup.ShowAsyncLevelSelect();
		}
	}

	public void ResignAsyncGame()
	{
		matchInProgress = false;
	}

	public void RemoveCurrentMatchFromGC()
	{
		heldMatch = null;
		matchInProgress = false;
	}

	public void ReplayLastShot() { Debug.Log("replay last shot"); }
	public void ReplayAllShots() { Debug.Log("replay all shots"); }
	public void DebugNextTurn() { myPlayerIndex = 1 - myPlayerIndex; }

	public void ToggleReplayButtons() { }
}
