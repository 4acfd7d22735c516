/*
 * Drives the flow from the menus into a level and back. A selection in a list picks a level
 * object, and the race choices are copied into it from the toggle buttons. A loading screen then
 * goes up and the level starts, with turn-based games passing through the async manager first.
 * Once the level loads, StartLevel resets the description paging, and NextLevelDescription shows
 * each page before starting the clock and cameras. At the end, DoScores fills the score panel,
 * saves high scores and stars to PlayerPrefs, and picks the victory sequence that EndLevel plays
 * under slow motion. The current level, campaign and async game live in fields shared across these
 * calls.
 */
using UnityEngine;
using System.Collections;

public class scrGameSetup : MonoBehaviour {
//+++++++++++++++++++++++++++++++++++++++++++++OPERATIONS
	//store the campaign menu list objects
	public UIScrollList campaignList;
	
	//store the three-player level select list objects
	public UIScrollList levelListSingle;
	public UIScrollList levelListMulti;
	public UIScrollList levelListAsync;
	
	//store the weapon select toggle buttons
	public UIStateToggleBtn[] raceToggles;
	
	public UIPanelManager panelManager;
	public UIPanel mainMenu;
	public UIPanel playerMenu;
	public UIPanel playerMenuIpad;
	public UIPanel realmMenu;
	
	public UIPanelManager levelDescripManager;
	public UIPanel levelDescripPanel;
	public SpriteText levelDescripLabel;
	public SpriteText levelTitleLabel;
	public SpriteText levelButtonCapital;
	public SpriteText levelButtonBody;
	
	//display reference
	public UIPanel scoreSingle;
	public UIPanel scoreDouble;
	public UIPanel scoreQuad;
	
	public scrProjectileInventory inventorySingle;
	public scrProjectileInventory inventoryDoubleLeft;
	public scrProjectileInventory inventoryDoubleRight;
	
	public GameObject powerUpDisplaysAsync;
	public GameObject powerUpDisplaysSingle;
	public GameObject powerUpDisplaysDoubleLeft;
	public GameObject powerUpDisplaysDoubleRight;
	
	public scrPanelControlSequencer[] victorySequences;
	/// <summary>
	/// Set by DoScores from victorySequences according to player count: index 0 for one player, 1
	/// for two and 2 for four. EndLevel triggers whatever this holds, so DoScores has to run before
	/// EndLevel.
	/// </summary>
	protected scrPanelControlSequencer victorySequence;
	
	public scrPanelControlSequencer goldWeaponSequence;

	protected scrOrbitCameraController cameraIntro;
	
	public GameObject loadingScreen;	//put up one of these between transitions to cover the hitch!
	
	protected scrGameManager gameManager;
	protected scrTimeKeeper sTK;			//handle time and display
	
	protected bool inSloMo = false;
	
	protected scrGameLevelAsyncManager gameManagerAsync;
	
	//store the current level to be loaded;
	protected scrGameLevelData currGame;
	/// <summary>
	/// Index of the next description page of currGame to show; StartLevel resets it to 0 and
	/// NextLevelDescription advances it.
	/// </summary>
	protected int currDescriptionIndex;
	
	//store game logic components
	protected scrCampaignData currCampaign;
	protected scrGameLevelAsyncData currAsyncGame;
	
	/// <summary>
	/// Starts true; when false on iPhone, TurnBasedStart shows a message instead of searching for
	/// an online game.
	/// </summary>
	protected bool ios5AsyncActive = true;
	
	//store iOS5 interface elements
	public GameObject[] ios5buttons;
	
	public scrPopupDialog messageBox;
	
	/// <summary>
	/// Chooses between the two time settings used throughout this class: scale 1.0 with a 0.03333
	/// fixed step, or scale 1.25 with a 0.026664 fixed step. Both products come to about 0.0333, so
	/// physics still steps about 30 times per real second either way.
	/// </summary>
	private bool normalSpeedGame;

	/// <summary>
	/// Finds the scene objects once; the async manager is fetched from the time keeper's object, so
	/// both have to sit on the same GameObject.
	/// </summary>
	void Start () {
		gameManager = FindObjectOfType(typeof(scrGameManager)) as scrGameManager;
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		cameraIntro = FindObjectOfType(typeof(scrOrbitCameraController)) as scrOrbitCameraController;
		gameManagerAsync = sTK.GetComponent<scrGameLevelAsyncManager>();
		if (normalSpeedGame) {
			Time.timeScale = 1.0f;
			Time.fixedDeltaTime = 0.03333f;
		} else {
			Time.timeScale = 1.25f;
			Time.fixedDeltaTime = 0.026664f;
		}
	}
	
	void Update () {
	}
	
	//initial game setup routine
	public void PressPlay () {
		// The phone-sized player menu appears only in iPhone builds on a device that is not a
		// first- or second-generation iPad; every other case, including the editor and other
		// platforms, gets the iPad layout.
		if (iPhoneSettings.generation != iPhoneGeneration.iPad2Gen && iPhoneSettings.generation != iPhoneGeneration.iPad1Gen && Application.platform == RuntimePlatform.IPhonePlayer) {
			panelManager.BringIn(playerMenu);
		} else {
			panelManager.BringIn(playerMenuIpad);
		}
	}
	
	/// <summary>
	/// Uses the same device test as PressPlay, so coming back from the realm screen lands on the
	/// same player menu layout.
	/// </summary>
	public void RealmReturn () {
		if (iPhoneSettings.generation != iPhoneGeneration.iPad2Gen && iPhoneSettings.generation != iPhoneGeneration.iPad1Gen && Application.platform == RuntimePlatform.IPhonePlayer) {
			panelManager.BringIn(playerMenu);
		} else {
			panelManager.BringIn(playerMenuIpad);
		}	
	}
	
	public void CelebrateGoldWeaponAchieved() {
		goldWeaponSequence.TriggerSequence();
	}
	
	/// <summary>
	/// Called once per button press. With two description strings, the first call opens the panel
	/// and shows page 0 with NEXT. The second shows page 1 with START, and the third dismisses the
	/// panel and starts the game. A level with no strings goes straight to the last branch on the
	/// first call.
	/// </summary>
	public void NextLevelDescription() {
		if (currDescriptionIndex < currGame.gameData.descriptionStrings.Length) {
			if (currDescriptionIndex == 0)
			{
				levelDescripManager.BringIn(levelDescripPanel);
			}
			
			levelDescripLabel.Text = currGame.gameData.descriptionStrings[currDescriptionIndex];
			levelTitleLabel.Text = currGame.gameData.levelName;

			currDescriptionIndex++;
			if (currDescriptionIndex < currGame.gameData.descriptionStrings.Length){
				// The button label is split into a capital letter and the rest of the word.
				levelButtonCapital.Text = "N";
				levelButtonBody.Text = "EXT";
			} else {
				levelButtonCapital.Text = "S";
				levelButtonBody.Text = "TART";
			}
		} else if (currDescriptionIndex != 0) {
			levelDescripManager.Dismiss();
			sTK.StartGame();
			
			cameraIntro.GameStart(currGame.gameData.versus);
			
			//handle turn passing
			if (scrGameLevelAsyncManager.IsAsyncActive()) {
				scrGameLevelAsyncManager.SetGameBegun();
				cameraIntro.ChangeGameCamera(gameManagerAsync.myPlayerIndex);
			}
		} else {
			sTK.StartGame();
			cameraIntro.GameStart(currGame.gameData.versus);
			
			//handle turn passing
			if (scrGameLevelAsyncManager.IsAsyncActive()) {
				scrGameLevelAsyncManager.SetGameBegun();
				cameraIntro.ChangeGameCamera(gameManagerAsync.myPlayerIndex);
			}
		}
	}
	
	//do some cosmetic stuff on the sscore panel
	public void DoScores(int players, string[] names, int[] scores, float[] accuracies, int[] aBonuses, int[] tBonuses, int[] starCounts, GameLevelData gameData) {
		// Per-level saved data is keyed by the hash codes of the scene and the enabled level, with
		// suffixes such as .highscore0 and .stars0 added below.
		string singleKey = gameData.sceneToLoad.GetHashCode() + "." + gameData.levelToEnable.GetHashCode();
		int oldHighScore = PlayerPrefs.GetInt(singleKey + ".highscore0", 0);
		
		if (players == 1) {
			// The panel is activated so that Find can reach its children, and it is deactivated
			// again at the end of this branch.
			scoreSingle.gameObject.SetActiveRecursively(true);
			Transform springySingle = scoreSingle.transform;
			
			//disable the next button if this is the last level
			UIButton nextButton = (springySingle.Find("btnNext").gameObject.GetComponent(typeof(UIButton)) as UIButton);
			if (nextButton != null) {
				// Hidden when the level has no next level.
				nextButton.Hide(currGame.nextLevel == null);
			}
			
			SpriteText nextGradeLabel = (springySingle.Find("btnNext/pgrade_label").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			if (nextGradeLabel != null) {
				nextGradeLabel.Hide(currGame.nextLevel == null);
			}
			
			//store the victory animation sequence
			victorySequence = victorySequences[0];
		
			//store the player stats labels
			SpriteText singleScore = (springySingle.Find("player/player 1 score").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText singleAccuracy = (springySingle.Find("player/player 1 accuracy").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText singleAccuracyBonus = (springySingle.Find("player/player 1 accuracy bonus").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText singleTime = (springySingle.Find("player/player 1 time").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText singleTimeBonus = (springySingle.Find("player/player 1 time bonus").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText singleTotal = (springySingle.Find("player/player 1 total").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText singleNewHighScore = (springySingle.Find("player/player 1 highscore").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText singleAssistState = (springySingle.Find("Headings/aimassist").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText singleAssistMultiple = (springySingle.Find("player/player 1 aim multiplier").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			
			SpriteText singleCoins = (springySingle.Find("player/player 1 coin amount").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			
			// Accuracy arrives as a fraction and is shown as a percent with one decimal, so 0.874
			// shows as 87.4%.
			singleScore.Text = FormatScore(scores[0]);
			singleAccuracy.Text = string.Format("{0:0.0}%", accuracies[0]*100);
			
			// Bonus rule used for every player: a value of 0 or more is used as given, -99 forces
			// 0, and any other negative value is computed here from accuracy.
			int accBon;
			
			if (aBonuses[0] > -1) {
				accBon = aBonuses[0];
			} else if (aBonuses[0] == -99) {
				accBon = 0;
			} else {
				accBon = GetAccuracyBonus(accuracies[0]);
			}
			
			singleAccuracyBonus.Text = FormatScore(accBon);
			
			singleTime.Text = sTK.FormatTime(sTK.GetGameTimeF());
			
			int timeBon;
			if (tBonuses[0] > -1) {
				timeBon = tBonuses[0];
			} else if (tBonuses[0] == -99) {
				timeBon = 0;
			} else {
				// The computed time bonus compares the timer against the level's time goal; see
				// GetTimeBonus.
				timeBon = GetTimeBonus(sTK.GetGameTimeF(), gameData.timeGoal);
			}
			
			singleTimeBonus.Text= FormatScore(timeBon); 
			
			// Aim assist counts as on when the setting has never been saved.
			bool useAim = PlayerPrefs.GetInt("toggleAimAssist", 1) == 1;
			
			// Example: a score of 12,000 with an accuracy bonus of 2,500 and a time bonus of 1,000
			// gives 15,500, which becomes 46,500 with aim assist off.
			int totalScore = scores[0] + accBon + timeBon;
			
			if (!useAim) {
				totalScore = Mathf.RoundToInt(totalScore * 3);
				singleAssistState.Text = "Aim Assist - Off";
				singleAssistMultiple.Text = "x 3";
			} else {
				totalScore = Mathf.RoundToInt(totalScore * 1);
				singleAssistState.Text = "Aim Assist - On";
				singleAssistMultiple.Text = "x 1";
			}
			
			
			singleTotal.Text = FormatScore(totalScore);
			
			//check high scores
			
			if (gameData.levelGcId != string.Empty) {
				if (Application.platform == RuntimePlatform.IPhonePlayer && GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) {
					GameCenterBinding.reportScore(totalScore, gameData.levelGcId);
				}
			}
			
			// Only a strictly higher total replaces the stored high score; a tie keeps the
			// new-high-score label hidden.
			if (totalScore > oldHighScore) {
				singleNewHighScore.Hide(false);
				PlayerPrefs.SetInt(singleKey + ".highscore0", totalScore);
			} else {
				singleNewHighScore.Hide(true);
			}
			
			//award coins for the total score
			int coinsEarned = totalScore / 1000;
			singleCoins.Text = FormatScore(coinsEarned);
			scrShopFramework.AddCoins(coinsEarned);
			
			//read the stars already achieved on this level
			int oldStarCount = PlayerPrefs.GetInt(singleKey+".stars0", 0);
			// Each star flag is stored as 1 once earned; 0 or a missing key means not yet earned.
			bool scoreDone = PlayerPrefs.GetInt(singleKey+".starScore0", 0) == 1;
			bool accuracyDone = PlayerPrefs.GetInt(singleKey+".starAccur0", 0) == 1;
			bool timeDone = PlayerPrefs.GetInt(singleKey+".starTime0", 0) == 1;
			
			SpriteText singleScoreTarget = (springySingle.Find("player/player 1 score target").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText singleAccuracyTarget = (springySingle.Find("player/player 1 accuracy target").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText singleTimeTarget = (springySingle.Find("player/player 1 time target").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
				
			// A goal already met shows " done" instead of its target.
			singleScoreTarget.Text = scoreDone ? " done" : "> " + FormatScore(gameData.scoreGoal);
			singleAccuracyTarget.Text = accuracyDone ? " done" : "> " + string.Format("{0:0}%", gameData.accuracyGoal);
			
			
			// The time goal is a maximum when timeGoalLessThan is set and a minimum otherwise.
			singleTimeTarget.Text = timeDone ? " done" : gameData.timeGoalLessThan ? "< " + sTK.FormatTimeShort(gameData.timeGoal) : "> " + sTK.FormatTimeShort(gameData.timeGoal);
			
			//deal with star sprite visibility
			PackedSprite[] starSprites = new PackedSprite[3];
			PackedSprite[] cloakSprites = new PackedSprite[3];
			starSprites[0] = (springySingle.Find("player/starSprite1").gameObject.GetComponent(typeof(PackedSprite)) as PackedSprite);
			starSprites[1] = (springySingle.Find("player/starSprite2").gameObject.GetComponent(typeof(PackedSprite)) as PackedSprite);
			starSprites[2] = (springySingle.Find("player/starSprite3").gameObject.GetComponent(typeof(PackedSprite)) as PackedSprite);
			cloakSprites[0] = (springySingle.Find("player/starSprite1Empty").gameObject.GetComponent(typeof(PackedSprite)) as PackedSprite);
			cloakSprites[1] = (springySingle.Find("player/starSprite2Empty").gameObject.GetComponent(typeof(PackedSprite)) as PackedSprite);
			cloakSprites[2] = (springySingle.Find("player/starSprite3empty").gameObject.GetComponent(typeof(PackedSprite)) as PackedSprite);
			
			// Each star is either earned this round or kept from before, so an earned star is
			// never lost. Accuracies are fractions and accuracyGoal is in percent, hence the *
			// 100. A -99 bonus blocks the accuracy or time star for this round only.
			bool star1 = scores[0] >= gameData.scoreGoal || scoreDone;
			bool star2 = accuracies[0]*100 >= gameData.accuracyGoal && aBonuses[0] != -99 || accuracyDone;
			bool star3 = gameData.timeGoalLessThan ? sTK.GetGameTimeF() <= gameData.timeGoal && tBonuses[0] != -99 || timeDone : 
									 sTK.GetGameTimeF() >= gameData.timeGoal && tBonuses[0] != -99  || timeDone;

			// The flags are rewritten every round, but because of the OR above they only ever go
			// from 0 to 1. iCloud receives the same values when it is available.
			PlayerPrefs.SetInt(singleKey+".starScore0", star1 ? 1 : 0);
			PlayerPrefs.SetInt(singleKey+".starAccur0", star2 ? 1 : 0);
			PlayerPrefs.SetInt(singleKey+".starTime0", star3 ? 1 : 0);
			
			if (iCloudBinding.isiCloudAvailable()) {
				iCloudBinding.setInt(star1 ? 1 : 0, singleKey+".starScore0");
				iCloudBinding.setInt(star2 ? 1 : 0, singleKey+".starAccur0");
				iCloudBinding.setInt(star3 ? 1 : 0, singleKey+".starTime0");
			}
			
			// Scale one shows a sprite and scale zero hides it; each filled star and its empty
			// counterpart are always set opposite to each other.
			starSprites[0].transform.localScale = star1 ? Vector3.one : Vector3.zero;
			starSprites[1].transform.localScale = star2 ? Vector3.one : Vector3.zero;
			starSprites[2].transform.localScale = star3 ? Vector3.one : Vector3.zero;
			
			cloakSprites[0].transform.localScale = star1 ? Vector3.zero : Vector3.one;
			cloakSprites[1].transform.localScale = star2 ? Vector3.zero : Vector3.one;
			cloakSprites[2].transform.localScale = star3 ? Vector3.zero : Vector3.one;
			
			int starCount = 0;
			if (star1) { starCount += 1; }
			if (star2) { starCount += 1; }
			if (star3) { starCount += 1; }
			
			// The star total is saved, locally and to iCloud, only when it rises.
			if (starCount > oldStarCount) {
				PlayerPrefs.SetInt(singleKey+".stars0", starCount);
				
				if (iCloudBinding.isiCloudAvailable()) {
					iCloudBinding.setInt(starCount, singleKey+".stars0");
				}
			}
			
			// Writes all the PlayerPrefs changes above to storage.
			PlayerPrefs.Save();
			
			scoreSingle.gameObject.SetActiveRecursively(false);
			
		}
		
		// Two players: each total is score plus accuracy bonus only, with no time bonus, aim
		// multiplier, high score or star saving.
		if (players == 2) {
			Transform dubScroll = scoreDouble.transform;
			
			victorySequence = victorySequences[1];
			
			SpriteText leftNameScroll = (dubScroll.Find("player 1/player 1 name").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText leftScoreScroll = (dubScroll.Find("player 1/player 1 score").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText leftAccuracyScroll = (dubScroll.Find("player 1/player 1 accuracy").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText leftAccuracyBonusScroll = (dubScroll.Find("player 1/player 1 accuracy bonus").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText leftTotalScroll = (dubScroll.Find("player 1/player 1 total").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			
			SpriteText rightNameScroll = (dubScroll.Find("player 2/player 2 name").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText rightScoreScroll = (dubScroll.Find("player 2/player 2 score").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText rightAccuracyScroll = (dubScroll.Find("player 2/player 2 accuracy").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText rightAccuracyBonusScroll = (dubScroll.Find("player 2/player 2 accuracy bonus").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText rightTotalScroll = (dubScroll.Find("player 2/player 2 total").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			
			leftNameScroll.Text = names[0];
			leftScoreScroll.Text = FormatScore(scores[0]);
			leftAccuracyScroll.Text = string.Format("{0:0.0}%", accuracies[0]*100);
			
			int accBonLeft;
			
			if (aBonuses[0] > -1) {
				accBonLeft = aBonuses[0];
			} else if (aBonuses[0] == -99) {
				accBonLeft = 0;
			} else {
				accBonLeft = GetAccuracyBonus(accuracies[0]);
			}
			
			leftAccuracyBonusScroll.Text = FormatScore(accBonLeft);
			
			leftTotalScroll.Text = FormatScore(scores[0]+accBonLeft);
			
			
			rightNameScroll.Text = names[1];
			rightScoreScroll.Text = FormatScore(scores[1]);
			rightAccuracyScroll.Text = string.Format("{0:0.0}%", accuracies[1]*100);
			
			int accBonRight;
			
			if (aBonuses[1] > -1) {
				accBonRight = aBonuses[1];
			} else if (aBonuses[1] == -99) {
				accBonRight = 0;
			} else {
				accBonRight = GetAccuracyBonus(accuracies[1]);
			}
			
			rightAccuracyBonusScroll.Text = FormatScore(accBonRight);
			rightTotalScroll.Text = FormatScore(scores[1]+accBonRight);
			
			scoreDouble.gameObject.SetActiveRecursively(false);
		}
		
		// Four players: selects the third victory sequence and looks up each player's score and
		// high score labels.
		if (players == 4) {
			Transform quadScroll = scoreQuad.transform;
			
			victorySequence = victorySequences[2];
	
			SpriteText playerOneScore = (quadScroll.Find("player 1/player 1 score").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText playerOnehighscore = (quadScroll.Find("player 1/player 1 highscore").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			
			SpriteText playerTwoScore = (quadScroll.Find("player 2/player 2 score").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText playerTwohighscore = (quadScroll.Find("player 2/player 2 highscore").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);

			SpriteText playerThreeScore = (quadScroll.Find("player 3/player 3 score").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText playerThreehighscore = (quadScroll.Find("player 3/player 3 highscore").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			
			SpriteText playerFourScore = (quadScroll.Find("player 4/player 4 score").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
			SpriteText playerFourhighscore = (quadScroll.Find("player 4/player 4 highscore").gameObject.GetComponent(typeof(SpriteText)) as SpriteText);
		}
	}
	
	/// <summary>
	/// Accuracy is a fraction. Below 0.5 gives 0, below 0.75 gives 1,000, below 0.9 gives 2,500,
	/// and anything higher gives 5,000. Example: 0.8 returns 2,500.
	/// </summary>
	private int GetAccuracyBonus(float accuracy) {
		if (accuracy < 0.5f) {
			return 0;
		} else if (accuracy < 0.75f) {
			return 1000;
		} else if (accuracy < 0.90f) {
			return 2500;
		} else {
			return 5000;
		}
	}
	
	/// <summary>
	/// Beating the limit gives 5,000; up to 15 seconds over gives 2,500, and up to 30 seconds over
	/// gives 1,000. Example: with a limit of 60, a time of 70 returns 2,500 and a time of 90
	/// returns 0, because the bounds are strict.
	/// </summary>
	private int GetTimeBonus(float time, float limit) {
		if (time < limit) {
			return 5000;
		} else if (time < limit + 15f) {
			return 2500;
		} else if (time < limit + 30f) {
			return 1000;
		}
		
		return 0;
	}
	/// <summary>
	/// Starts at one star and adds one each for meeting the accuracy goal and the score goal, so it
	/// returns 1 to 3.
	/// </summary>
	private int GetStars(GameLevelData gameData, float accuracy, int score) {
		int starCount = 1;
		if (accuracy >= gameData.accuracyGoal) {
			starCount++;
		}
		
		if (score >= gameData.scoreGoal) {
			starCount++;
		}
		
		return starCount;
	}
	
	/// <summary>
	/// ScrollPosition is scaled by the last index and rounded: with 5 levels, position 0.5 selects
	/// index 2. A locked level does nothing.
	/// </summary>
	public void DoGameSetupSingle () {
		currAsyncGame = null;
		
		int levelIndex = Mathf.RoundToInt(levelListSingle.ScrollPosition*(levelListSingle.sceneItems.Length-1));
		currGame = levelListSingle.sceneItems[levelIndex].gameObject.GetComponent(typeof(scrGameLevelData)) as scrGameLevelData;
		
		if (currGame.gameData.locked == false) {
			// One race name per toggle button, in toggle order, taken from each toggle's current
			// state name.
			currGame.gameData.raceSelections = new string[raceToggles.Length];
			
			for(int i = 0; i < raceToggles.Length; i++) {
				currGame.gameData.raceSelections[i] = raceToggles[i].StateName;
			}
			
			ShowLoadingScreen();
			currGame.StartThisGame();
		}
	}
	
	/// <summary>
	/// Picks a level the same way as the single list, and also records the multiplayer panel so
	/// that ReselectCampaign returns there after the level.
	/// </summary>
	public void DoGameSetupMulti () {
		currAsyncGame = null;
		
		int levelIndex = Mathf.RoundToInt(levelListMulti.ScrollPosition*(levelListMulti.sceneItems.Length-1));
		currGame = levelListMulti.sceneItems[levelIndex].gameObject.GetComponent(typeof(scrGameLevelData)) as scrGameLevelData;
		
		if (currGame.gameData.locked == false) {
			currGame.gameData.raceSelections = new string[raceToggles.Length];
			
			for(int i = 0; i < raceToggles.Length; i++) {
				currGame.gameData.raceSelections[i] = raceToggles[i].StateName;
			}
			
			ShowLoadingScreen();
			
			PlayerPrefs.SetString("lastCampaignSelected", "MultiPlayer_Standard");
			
			currGame.StartThisGame();
		} 
	}
	
	/// <summary>
	/// If a game is running and paused, Pause(true) is called first. iPhone builds then search for
	/// an online turn-based game; other platforms go straight to the async level panel.
	/// </summary>
	public void TurnBasedStart() {
		if (sTK.b_inGame && sTK.b_paused) {
			sTK.Pause(true);
		}
		
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			if (ios5AsyncActive) {
				gameManagerAsync.FindGcAsyncGame();
			} else {
				messageBox.ShowDialog("Requires iOS 5", "Online multiplayer requires iOS 5 to be installed.", true);
			}
		} else {
			ShowAsyncLevelSelect();
		} 
	}
	
	public void ShowAsyncLevelSelect() {
		panelManager.BringIn("Async_Standard");
	}
	
	/// <summary>
	/// The async manager receives the level's async data before StartThisGame is called on the
	/// level.
	/// </summary>
	public void DoGameSetupAsync () {
		
		int levelIndex = Mathf.RoundToInt(levelListAsync.ScrollPosition*(levelListAsync.sceneItems.Length-1));
		currGame = levelListAsync.sceneItems[levelIndex].gameObject.GetComponent(typeof(scrGameLevelData)) as scrGameLevelData;
		
		if (currGame.gameData.locked == false) {
			currAsyncGame = currGame.gameObject.GetComponent<scrGameLevelAsyncData>();
			
			currGame.gameData.raceSelections = new string[raceToggles.Length];
			
			for(int i = 0; i < raceToggles.Length; i++) {
				currGame.gameData.raceSelections[i] = raceToggles[i].StateName;
			}
			
			ShowLoadingScreen();
			
			gameManagerAsync.StartAsyncGame(currAsyncGame);
			currGame.StartThisGame();
		} 
	}
	
	public void CompleteGameSetupAsync (GameLevelAsyncData gData) {
		//find the level object, do not set it to active yet
		Debug.Log("trying to find: " + gData.levelToLoadObjectPath);
		// Searches inactive children too, and takes the first child whose name appears anywhere in
		// the saved object path. A short name contained in a longer one therefore matches
		// whichever child comes first.
		scrGameLevelAsyncData[] allChildren = gameObject.GetComponentsInChildren<scrGameLevelAsyncData>(true);
		foreach (scrGameLevelAsyncData child in allChildren) {
			if (gData.levelToLoadObjectPath.Contains(child.gameObject.name)) {
				Debug.Log("found object: "+ child.gameObject.name);
				Debug.Log("level needs to be loaded");
				ShowLoadingScreen();
				
				currGame = child.gameObject.GetComponent(typeof(scrGameLevelData)) as scrGameLevelData;
				currAsyncGame = child;
				gameManagerAsync.ContinueAsyncGame(currAsyncGame);
				// The level starts after a 0.3 second wait in scaled time, run as a coroutine on
				// this object.
				doDelayedStartThisGame(0.3f, currGame);
				break;
			}
		}
	}
	
	public void doDelayedStartThisGame (float delay, scrGameLevelData mGame) {
		StartCoroutine(DelayedStartThisGame(delay,mGame));
	}
	
	IEnumerator DelayedStartThisGame(float delay, scrGameLevelData mGame) {
		yield return new WaitForSeconds(delay);
		
		mGame.StartThisGame();
	}
	
	//choose the campaign, forward to level list
	public void ChooseCampaign() {
		// Turns the scroll position into an index with the same rounding the level lists use.
		int campaignIndex = Mathf.RoundToInt(campaignList.ScrollPosition*(campaignList.sceneItems.Length-1));
		currCampaign = campaignList.sceneItems[campaignIndex].gameObject.GetComponent(typeof(scrCampaignData)) as scrCampaignData;
		
		if (currCampaign.unlocked) {
			
			// The panel name is saved so that ReselectCampaign can return to this campaign, and
			// levelListSingle is pointed at the list inside that panel.
			PlayerPrefs.SetString("lastCampaignSelected", currCampaign.pnlLevelSelect.name);
			panelManager.BringIn(currCampaign.pnlLevelSelect);
			
			levelListSingle = currCampaign.pnlLevelSelect.GetComponentInChildren<UIScrollList>();
		}
	}
	
	/// <summary>
	/// Reverses ShowLoadingScreen: hides the cover and the native iPhone or Android indicator.
	/// </summary>
	public void RemoveLoadingScreen() {
		loadingScreen.SetActiveRecursively(false);
		
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			EtceteraBinding.hideActivityView();
		}
		
		if (Application.platform == RuntimePlatform.Android) {
			EtceteraAndroid.hideProgressDialog();
		}
	}
	
	public void ShowLoadingScreen() {
		// Keeps this object, with its level children and state, alive through the scene load that
		// follows.
		DontDestroyOnLoad(gameObject);
		loadingScreen.SetActiveRecursively(true);
		
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			EtceteraBinding.showActivityView();
		} 
		
		if (Application.platform == RuntimePlatform.Android) {
			EtceteraAndroid.showProgressDialog("", "Loading...");
		}
	}
	
	/// <summary>
	/// With no next level, or a locked one, this ends the same way as LevelDone.
	/// </summary>
	public void DoNextGame() {
		if (currGame.nextLevel == null) {
			LevelDone();
			return;
		} else if (currGame.nextLevel.gameData.locked) {
			LevelDone();
			return;
		}
		
		// Restores normal time after the slow-motion ending.
		if (normalSpeedGame) {
			Time.timeScale = 1.0f;
			Time.fixedDeltaTime = 0.03333f;
		} else {
			Time.timeScale = 1.25f;
			Time.fixedDeltaTime = 0.026664f;
		}
		inSloMo = false;
		
		cameraIntro.RevertFocus();
		
		currGame = currGame.nextLevel;
		
		if (currGame.gameData.locked == false) {
			currGame.gameData.raceSelections = new string[raceToggles.Length];
		
			for(int i = 0; i < raceToggles.Length; i++) {
				currGame.gameData.raceSelections[i] = raceToggles[i].StateName;
			}
			
			ShowLoadingScreen();
			currGame.StartThisGame();
		} 
	}
	
	/// <summary>
	/// Only -1 is handled; any other index does nothing.
	/// </summary>
	public void DoReplay(int idx) {
		if (idx == -1) {
			gameManager.LoadLastLevel();
		}
	}
	
	/// <summary>
	/// Reloads the same level after calling Pause(true) and EndGame on the time keeper; the time
	/// scale is left as it is.
	/// </summary>
	public void RestartLevel() {
		ShowLoadingScreen();
		
		sTK.Pause(true);
		sTK.EndGame();
		gameManager.PlayAndLoadLevel();
	}
	
	/// <summary>
	/// Unlike LevelDone, this also marks the async game as exited and leaves the time scale
	/// unchanged.
	/// </summary>
	public void QuitLevel() {
		ShowLoadingScreen();
		
		if (sTK.b_paused) {
			sTK.Pause(true);
		}
		sTK.EndGame();
		
		scrGameLevelAsyncManager.SetAsyncExited();
		ReselectCampaign();
		gameManager.LoadLastLevel();
		
		
		cameraIntro.GoToIntroCameras();
	}
	
	public void LevelDone () {
		ShowLoadingScreen();
		
		if (normalSpeedGame) {
			Time.timeScale = 1.0f;
			Time.fixedDeltaTime = 0.03333f;
		} else {
			Time.timeScale = 1.25f;
			Time.fixedDeltaTime = 0.026664f;
		}
		inSloMo = false;
		
		cameraIntro.RevertFocus();
		ReselectCampaign();
		gameManager.LoadLastLevel();
		
		
		cameraIntro.GoToIntroCameras();
	}
	
	/// <summary>
	/// Reads the panel name saved by ChooseCampaign or DoGameSetupMulti. An empty value returns to
	/// the main menu. Otherwise that panel is brought back and levelListSingle is pointed at its
	/// list, which needs GameObject.Find to locate an object with exactly that name.
	/// </summary>
	private void ReselectCampaign() {
		string selectCampaign = PlayerPrefs.GetString("lastCampaignSelected", string.Empty);
		
		if (selectCampaign == string.Empty) {
			panelManager.BringIn(mainMenu);
		} else {
			panelManager.BringIn(selectCampaign);
		
			GameObject lCampaign = GameObject.Find(selectCampaign);
			levelListSingle = lCampaign.GetComponentInChildren<UIScrollList>();
		}
	}
	
	/// <summary>
	/// Reloads the level through the game manager after restoring time and camera focus.
	/// </summary>
	public void ReplayLevel () {
		ShowLoadingScreen();
		
		if (normalSpeedGame) {
			Time.timeScale = 1.0f;
			Time.fixedDeltaTime = 0.03333f;
		} else {
			Time.timeScale = 1.25f;
			Time.fixedDeltaTime = 0.026664f;
		}
		inSloMo = false;
		
		cameraIntro.RevertFocus();
		gameManager.PlayAndLoadLevel();
	}
	
	/// <summary>
	/// Empty until a campaign has been chosen.
	/// </summary>
	public string GetCurrentCampaignID() {
		if (currCampaign != null) {
			return currCampaign.campaignGcID;
		} 
		return string.Empty;
	}
	
	/// <summary>
	/// The rating prompt is requested only in iPhone builds.
	/// </summary>
	public void StartLevel () {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Debug.Log("Asking for review");
			EtceteraBinding.askForReview(5, 0, "Are you enjoying Siegecraft? Please leave a rating!", string.Empty, "https://userpub.itunes.apple.com/WebObjects/MZUserPublishing.woa/wa/addUserReview?id=YOUR_APP_ID&type=Purple+Software");
		}
		
		// When no level was selected from the menus, the level object is matched from the game
		// manager's level data.
		if (currGame == null) {
			currGame = FindGameLevelObject(gameManager.gameLevelToLoad);
		}
		
		currDescriptionIndex = 0;
		
		//get the camera script + setup intro
		cameraIntro = FindObjectOfType(typeof(scrOrbitCameraController)) as scrOrbitCameraController;
		cameraIntro.PreGameStart();
		
		NextLevelDescription();
	}
	
	/// <summary>
	/// Matches on both level name and enabled level, searching inactive children as well; returns
	/// null when nothing matches.
	/// </summary>
	private scrGameLevelData FindGameLevelObject(GameLevelData gld) {
		scrGameLevelData[] allChildren = GetComponentsInChildren<scrGameLevelData>(true);
		foreach (scrGameLevelData child in allChildren) {
			if (child.gameData.levelName == gld.levelName && child.gameData.levelToEnable == gld.levelToEnable) {
				return child;
			}
		}
		
		return null;
	}
	
	//time goes to sloMo, start turn transition after sloMo is done
	public void EndLevel () {
		Time.timeScale = 0.1f;
		Time.fixedDeltaTime = 0.003333f;
		inSloMo = true;
		
		//hide all displays
		inventorySingle.HideInventory();
		inventoryDoubleLeft.HideInventory();
		inventoryDoubleRight.HideInventory();
		
		StartCoroutine(DelayedSloMo(5f));//wait 5 seconds then exit sloMo
	
		victorySequence.TriggerSequence();
	}
	
	public bool IsInGame() {
		return sTK.b_inGame;
	}
	
	IEnumerator DelayedSloMo(float waitTime) {
		
		// WaitForSeconds counts scaled time, so 5 * 0.1 = 0.5 scaled seconds lasts 5 real seconds
		// while the scale stays at 0.1.
		yield return new WaitForSeconds(waitTime*Time.timeScale);
		
		if (normalSpeedGame) {
			Time.timeScale = 1.0f;
			Time.fixedDeltaTime = 0.03333f;
		} else {
			Time.timeScale = 1.25f;
			Time.fixedDeltaTime = 0.026664f;
		}
		
		//animations to be updated before time can resume
		if (currCampaign != null) {
			currCampaign.UpdateScores(true);
		}
		
		inSloMo = false;
	}
	
	/// <summary>
	/// Groups digits in threes with commas and pads inner groups with zeros. For 1,005 the first
	/// pass builds ",005" and the last pass gives "1,005"; 1234567 gives "1,234,567". Zero returns
	/// "0", and a negative score skips the loop and returns an empty string.
	/// </summary>
	private string FormatScore(int score) {
		if (score == 0) {
			return "0";
		}
		
		string retString = string.Empty;
		
		while (score > 0) {
			int group = score % 1000;
			
			if (score < 1000) {	//this is the last pass through
				retString = group + retString;
			} else if (group < 10) {
				retString = ",00" + group + retString;
			} else if (group < 100) {
				retString = ",0" + group + retString;
			} else {
				retString = "," + group + retString;
			}
			
			score /= 1000;
		} 
		
		return retString;
	}
}
