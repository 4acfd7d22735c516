using UnityEngine;

/// <summary>
/// A team: its score, its ammo and shots, its layout of pieces, and the level's end conditions as they
/// concern it. A team whose weapon nobody plays has no control.
/// </summary>
public class scrTowerBehaviour : MonoBehaviour {
	public string playerNameString;
	public bool cannotWin;
	public scrCatapultBehaviour control;
	public scrSpriteTextFloater floater;
	public scrOrbitCameraController orbitCam;
	public scrGameLevelAsyncManager asyncManager;
	public scrLevelControlBase levelControl;
	public scrTriggerCaptureItem captureItem;
	public GameObject[] layouts;
	// -1 lets the score screen work the bonus out, -99 gives none
	public int accBonus = -1;
	public int timeBonus = -1;
	public int ammo;
	public int shots;
	public int hits;
	
	protected int score;
	protected GameLevelData gameData;
	protected scrTimeKeeper sTK;
	protected scrCrumble3[] pieces = new scrCrumble3[0];
	
	/// <summary>
	/// Starts the team afresh: score 0, full ammo, and one of its layouts. A layout slot of -1 is picked
	/// at random and stored in the level data, so a replay keeps the same layout.
	/// </summary>
	public void Init(GameLevelData gld, int index) {
		gameData = gld;
		score = 0;
		shots = 0;
		hits = 0;
		ammo = gld.startAmmo;
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		if (orbitCam == null) {
			orbitCam = FindObjectOfType(typeof(scrOrbitCameraController)) as scrOrbitCameraController;
		}
		if (levelControl == null) {
			levelControl = FindObjectOfType(typeof(scrLevelControlBase)) as scrLevelControlBase;
		}
		
		gameObject.SetActiveRecursively(true);
		if (layouts.Length > 0) {
			if (gld.chosenRandomLayouts[index] < 0) {
				gld.chosenRandomLayouts[index] = Random.Range(0, layouts.Length);
			}
			for (int i = 0; i < layouts.Length; i++) {
				if (i != gld.chosenRandomLayouts[index]) {
					layouts[i].SetActiveRecursively(false);
				}
			}
		}
		
		pieces = GetComponentsInChildren<scrCrumble3>();
		foreach (scrCrumble3 piece in pieces) {
			piece.tower = this;
		}
		if (control != null) {
			control.tower = this;
			control.StartControl();
		}
	}
	
	/// <summary>
	/// Returns the points applied: the score never goes below zero.
	/// </summary>
	public int AddPoints(int points, int weaponType) {
		int before = score;
		score = Mathf.Max(0, score + points);
		return score - before;
	}
	
	public int GetScore() {
		return score;
	}
	
	public float GetAccuracy() {
		return shots > 0 ? Mathf.Min(1.0f, (float)hits / shots) : 0.0f;
	}
	
	public int GetAccBonus() {
		return accBonus;
	}
	
	public int GetTimeBonus() {
		return timeBonus;
	}
	
	public int GetStarCount() {
		int stars = 0;
		float t = sTK.GetGameTimeF();
		if (score >= gameData.scoreGoal) {
			stars++;
		}
		if (GetAccuracy() * 100 >= gameData.accuracyGoal) {
			stars++;
		}
		if (gameData.timeGoalLessThan ? t <= gameData.timeGoal : t >= gameData.timeGoal) {
			stars++;
		}
		return stars;
	}
	
	/// <summary>
	/// The level is over for this team when its time limit passed, its ammo is spent with none of its
	/// shots still in flight, all its pieces are down, no unit is left, its item was returned, or the
	/// named pieces are down often enough, each as far as the level asks for it.
	/// </summary>
	public bool CheckForFinish() {
		if (gameData.timeLimit > 0 && sTK.GetGameTimeF() > gameData.timeLimit) {
			return true;
		}
		if (gameData.startAmmo > 0 && ammo <= 0 && !ShotInFlight()) {
			return true;
		}
		if (gameData.destroyTower && pieces.Length > 0 && PiecesStanding() == 0) {
			return true;
		}
		if (gameData.destroyUnits && levelControl != null && levelControl.UnitsLeft() == 0) {
			return true;
		}
		if (gameData.destroyFlags && captureItem != null && captureItem.isReturned) {
			return true;
		}
		return gameData.destroyMiscName != string.Empty && MiscDown() >= gameData.destroyMiscCount;
	}
	
	protected bool ShotInFlight() {
		foreach (scrProjectile shot in FindObjectsOfType(typeof(scrProjectile)) as scrProjectile[]) {
			if (shot.tower == this && shot.InFlight()) {
				return true;
			}
		}
		return false;
	}
	
	protected int PiecesStanding() {
		int standing = 0;
		foreach (scrCrumble3 piece in pieces) {
			if (piece.lives > 0) {
				standing++;
			}
		}
		return standing;
	}
	
	protected int MiscDown() {
		int down = 0;
		foreach (scrCrumble3 piece in FindObjectsOfType(typeof(scrCrumble3)) as scrCrumble3[]) {
			if (piece.name.StartsWith(gameData.destroyMiscName) && piece.lives <= 0) {
				down++;
			}
		}
		return down;
	}
}
