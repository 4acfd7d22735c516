/*
 * Drives the menu and level-setup flow end to end through the hosted engine. Each test builds a
 * small scene or boots the game, then advances simulated time with EngineHost.Run or Step. It then
 * checks which UIPanel is active, what PlayerPrefs hold and what the game manager has loaded. The
 * shared helpers find the active menu panel, read child scales that act as show/hide flags, and
 * play a level to its end with one last shot. Order matters: PlayerPrefs and Application.platform
 * are set before Boot or before the call that reads them, and briefing pages must be paged through
 * before a match starts.
 */
using System;
using UnityEngine;
using Xunit;

public class MenuFlowTests : GameTest
{
	/// <summary>
	/// Searches every UIPanel under the menus root, inactive ones included because of the true
	/// flag, and returns the first whose GameObject is active. It returns null when none is, so
	/// Assert.Same against a panel then fails instead of throwing.
	/// </summary>
	internal static UIPanel Current { get { return Array.Find(Scenes.menus.GetComponentsInChildren<UIPanel>(true), p => p.gameObject.active); } }

	/// <summary>
	/// Menu code shows and hides sprites such as locks and stars by scaling them, so Vector3.one
	/// reads as shown and Vector3.zero as hidden. Transform.Find returns null for a path that does
	/// not exist, so a wrong path makes this throw.
	/// </summary>
	internal static Vector3 Scale(Component parent, string path)
	{
		return parent.transform.Find(path).localScale;
	}

	/// <summary>The team fires at the other team's first block and the shot lands.</summary>
	internal static void Shoot(scrGameLevelLayout layout, int team)
	{
		// The index 1 - team maps team 0 to 1 and team 1 to 0. The target is therefore the
		// opposing team's first scrCrumble3 in hierarchy order.
		scrCrumble3 block = layout.teams[1 - team].GetComponentInChildren<scrCrumble3>();
		layout.teams[team].control.SetTarget(block.transform.position, true);
		// Two seconds of simulated time give the projectile time to fly and land before the caller
		// reads scores or lives.
		EngineHost.Run(2f);
	}

	/// <summary>Plays the level to its end with one accurate last shot.</summary>
	internal static scrGameLevelLayout FinishLevel(int index)
	{
		scrGameLevelLayout layout = StartLevel(index);
		// With a single round left, the shot fired by Shoot is the team's last one.
		layout.teams[0].ammo = 1;
		Shoot(layout, 0);
		return layout;
	}

	[Fact]
	public void StartUpAnimateBringsItsPanelsInOnceAfterItsFrames()
	{
		UIPanelManager menus = null, tabs = null;
		UIPanel main = null, tab = null;
		EngineHost.Build(() =>
		{
			menus = new GameObject("Menus", typeof(UIPanelManager)).GetComponent<UIPanelManager>();
			tabs = new GameObject("Tabs", typeof(UIPanelManager)).GetComponent<UIPanelManager>();
			main = Scenes.Add<UIPanel>(menus.transform, "Main");
			tab = Scenes.Add<UIPanel>(tabs.transform, "Tab");
			// Both panels start hidden, so the later asserts can tell that the intro is what
			// activated them.
			main.gameObject.active = tab.gameObject.active = false;
			startUpAnimate intro = Scenes.Add<startUpAnimate>(null, "Intro");
			btnPanelControl child = Scenes.Add<btnPanelControl>(intro.transform, "Child");
			// The child control is wired to the separate Tabs manager and its tab panel; listing
			// it in intro.children makes the intro bring that panel in as well.
			child.panelManager = tabs;
			child.panel = tab;
			// Here begun counts frames, not seconds. Two 1/30-second frames leave the panels
			// hidden, and the third frame brings them in.
			intro.begun = 2;
			intro.bringin = new[] { menus };
			intro.panels = new[] { main };
			intro.children = new[] { child };
		});
		EngineHost.Run(2 / 30f);
		Assert.False(main.gameObject.active);
		// The third frame passes the begun count, so the menu panel and the child's tab panel
		// appear together.
		EngineHost.Step(1 / 30f);
		Assert.True(main.gameObject.active);
		Assert.True(tab.gameObject.active);
		// Dismissing the manager after the intro has fired shows the intro does not bring the
		// panel back during the next second, so it acts only once.
		menus.Dismiss();
		EngineHost.Run(1f);
		Assert.False(main.gameObject.active);
	}

	[Fact]
	public void StartupAnimatorBringsItsPanelsInAfterItsSecondsWithTheSpinnerOnce()
	{
		// The phone platform and showSpinner are set before the scene is built, and the spinner,
		// EtceteraBinding.activityViewUp, is expected to turn on together with the panels.
		Application.platform = RuntimePlatform.IPhonePlayer;
		UIPanelManager menus = null;
		UIPanel main = null, tab = null;
		scrStartupAnimator intro = null;
		EngineHost.Build(() =>
		{
			menus = new GameObject("Menus", typeof(UIPanelManager)).GetComponent<UIPanelManager>();
			main = Scenes.Add<UIPanel>(menus.transform, "Main");
			tab = Scenes.Add<UIPanel>(null, "Tab");
			main.gameObject.active = tab.gameObject.active = false;
			intro = Scenes.Add<scrStartupAnimator>(null, "Intro");
			scrPanelControl child = Scenes.Add<scrPanelControl>(intro.transform, "Child");
			child.panelManager = Scenes.Add<UIPanelManager>(null, "Tabs");
			child.panel = tab;
			// For scrStartupAnimator, begun is in seconds: 0.4 s is short of 0.5 and nothing has
			// happened yet, while 0.6 s in total is past it.
			intro.begun = 0.5f;
			intro.showSpinner = true;
			intro.bringin = new[] { menus };
			intro.panels = new[] { main };
			intro.children = new[] { child };
		});
		EngineHost.Run(0.4f);
		Assert.False(main.gameObject.active);
		Assert.False(EtceteraBinding.activityViewUp);
		EngineHost.Run(0.2f);
		Assert.True(main.gameObject.active);
		Assert.True(tab.gameObject.active);
		Assert.True(EtceteraBinding.activityViewUp);
		// Unity's overloaded == reports a destroyed object as null, so this checks that the
		// animator removed itself after firing.
		Assert.True(intro == null);
	}

	[Fact]
	public void BootWaitsForCachingThenReplaysTheDefaultLevelOnTheTitle()
	{
		EngineHost.LoadScene("Main");
		EngineHost.Run(0.1f);
		Assert.Equal("Main", Application.loadedLevelName);
		// While areAssetsCached is false the boot stays on Main for at least half a second;
		// setting it to true lets boot go on to the level scene.
		scrCacheStreamingSceneAssetBundle.areAssetsCached = false;
		EngineHost.Run(0.5f);
		Assert.Equal("Main", Application.loadedLevelName);
		scrCacheStreamingSceneAssetBundle.areAssetsCached = true;
		EngineHost.Run(0.5f);
		scrGameLevelLayout layout = Scenes.gameManager.GetCurrentLevelLayout();
		Assert.Equal(Scenes.LevelScene, Application.loadedLevelName);
		Assert.Equal("Level 1", layout.name);
		Assert.True(layout.teams[0].gameObject.active);
		// On the title screen the first level plays as a replay behind the main menu, and the time
		// keeper is not in game.
		Assert.True(Scenes.gameManager.IsInReplay());
		Assert.False(Scenes.timeKeeper.b_inGame);
		Assert.Same(Scenes.mainMenu, Current);
	}

	[Fact]
	public void PlayedLevelIsRestoredOnTheNextLaunchOnlyAtVersion170()
	{
		Boot();
		Scenes.setup.ChooseCampaign();
		// ScrollPosition 1 picks the far end of the list, which the later asserts show is
		// Scenes.levels[1] ("Level 2"). Its time limit and race toggle are changed so the saved
		// record carries values that can be told apart.
		Scenes.levelList.ScrollPosition = 1f;
		Scenes.levels[1].gameData.timeLimit = 12.3456f;
		Scenes.setup.raceToggles[0].state = 1;
		Scenes.setup.DoGameSetupSingle();
		// DoGameSetupSingle has stored the level record under lastPlayedGameLevel. It is kept here
		// so each pass of the loop can write it back.
		string saved = PlayerPrefs.GetString("lastPlayedGameLevel");
		foreach (int version in new[] { 170, 169 })
		{
			// Each pass resets the engine, registers the scenes again and restores the record with
			// a chosen gameVersion before booting, so both versions boot from the same stored
			// record.
			EngineHost.Reset();
			Scenes.Register();
			PlayerPrefs.SetString("lastPlayedGameLevel", saved);
			PlayerPrefs.SetInt("gameVersion", version);
			Boot();
			GameLevelData data = Scenes.gameManager.gameLevelToLoad;
			Assert.True(Scenes.gameManager.IsInReplay());
			if (version == 170)
			{
				Assert.Equal("Level 2", Scenes.gameManager.GetCurrentLevelLayout().name);
				Assert.Equal("The Keep", data.levelName);
				// Expecting 12.346 at four-place precision means the restored limit is 12.3456
				// rounded to three decimals, not the exact value that was set.
				Assert.Equal(12.346f, data.timeLimit, 4);
				Assert.Equal(12, data.startAmmo);
				Assert.True(data.destroyTower);
				// Raising toggle 0 puts Crossbow first; in the single-setup test, raising toggle 1
				// gives the reverse order.
				Assert.Equal(new[] { "Crossbow", "Catapult" }, data.raceSelections);
				continue;
			}
			// At any version other than 170 the record is discarded: the title plays Level 1, the
			// key is cleared to "" and gameVersion is rewritten as 170.
			Assert.Equal("Level 1", Scenes.gameManager.GetCurrentLevelLayout().name);
			Assert.Equal("", PlayerPrefs.GetString("lastPlayedGameLevel"));
			Assert.Equal(170, PlayerPrefs.GetInt("gameVersion"));
		}
	}

	[Fact]
	public void PlayAndRealmReturnBringInThePhoneOrTabletPlayerMenu()
	{
		Boot();
		Application.platform = RuntimePlatform.IPhonePlayer;
		// On the phone platform the device generation decides the player menu: an iPhone4 gets
		// playerMenu and an iPad generation gets playerMenuIpad, for both PressPlay and
		// RealmReturn.
		iPhoneSettings.generation = iPhoneGeneration.iPhone4;
		Scenes.setup.PressPlay();
		Assert.Same(Scenes.playerMenu, Current);
		Assert.False(Scenes.mainMenu.gameObject.active);
		iPhoneSettings.generation = iPhoneGeneration.iPad1Gen;
		Scenes.setup.PressPlay();
		Assert.Same(Scenes.playerMenuIpad, Current);
		Assert.False(Scenes.playerMenu.gameObject.active);
		iPhoneSettings.generation = iPhoneGeneration.iPhone4;
		Scenes.setup.RealmReturn();
		Assert.Same(Scenes.playerMenu, Current);
		iPhoneSettings.generation = iPhoneGeneration.iPad2Gen;
		Scenes.setup.RealmReturn();
		Assert.Same(Scenes.playerMenuIpad, Current);
		iPhoneSettings.generation = iPhoneGeneration.iPhone4;
		// On Android the generation no longer matters, and the tablet menu comes up even though
		// the generation is set back to iPhone4.
		Application.platform = RuntimePlatform.Android;
		Scenes.setup.PressPlay();
		Scenes.setup.RealmReturn();
		Assert.Same(Scenes.playerMenuIpad, Current);
	}

	[Fact]
	public void ChooseCampaignOpensAnUnlockedCampaignAndRemembersItWhileALockedOneDoesNothing()
	{
		Boot();
		Scenes.setup.PressPlay();
		Scenes.campaignsButton.OnMouseUp();
		Assert.Same(Scenes.campaignMenu, Current);
		// The paid campaign shows its lock at scale one and a buy label, while the free campaign's
		// lock is hidden.
		Assert.Equal(Vector3.one, Scale(Scenes.paidCampaign, "Lock"));
		Assert.Equal("Buy/n$0.99", Scenes.paidCampaign.buyText.Text);
		Assert.Equal(Vector3.zero, Scale(Scenes.freeCampaign, "Lock"));
		// Choosing the locked paid campaign leaves the campaign menu up and stores nothing, so
		// reading the key returns the supplied default "none".
		Scenes.campaignList.ScrollPosition = 1f;
		Scenes.setup.ChooseCampaign();
		Assert.Same(Scenes.campaignMenu, Current);
		Assert.Equal("none", PlayerPrefs.GetString("lastCampaignSelected", "none"));
		Scenes.campaignList.ScrollPosition = 0f;
		Scenes.setup.ChooseCampaign();
		// The free campaign opens the level list, whose parent carries the panel, and it is
		// remembered under its list name.
		Assert.Same(Scenes.levelList.transform.parent.GetComponent<UIPanel>(), Current);
		Assert.Equal("Campaign1_Levels", PlayerPrefs.GetString("lastCampaignSelected"));
	}

	[Fact]
	public void SavedPurchaseFlagUnlocksThePaidCampaignAndItsLevelList()
	{
		// The purchase flag is written before Boot, which unlocks the paid campaign and clears its
		// buy label.
		PlayerPrefs.SetInt("campaign2.purchased", 1);
		Boot();
		Assert.True(Scenes.paidCampaign.unlocked);
		Assert.Equal("", Scenes.paidCampaign.buyText.Text);
		Scenes.campaignList.ScrollPosition = 1f;
		Scenes.setup.ChooseCampaign();
		Assert.Equal("Campaign2_Levels", Current.name);
		Scenes.setup.DoGameSetupSingle();
		Assert.Equal("The Return", Scenes.gameManager.gameLevelToLoad.levelName);
		// The level named "The Return" loads the layout named "Level 3" within half a second.
		EngineHost.Run(0.5f);
		Assert.Equal("Level 3", Scenes.gameManager.GetCurrentLevelLayout().name);
	}

	[Fact]
	public void LevelButtonsShowHighscoreAndStarsAndStartTheirGame()
	{
		string key = Key("Level 1");
		// The stored score 1002050 must show with comma grouping. Two stars mean star three is
		// hidden and its empty outline is shown.
		PlayerPrefs.SetInt(key + ".highscore0", 1002050);
		PlayerPrefs.SetInt(key + ".stars0", 2);
		Boot();
		scrGameLevelData first = Scenes.levels[0];
		Assert.Equal("Highscore: 1,002,050", Text(first, "description/highscore"));
		Assert.Equal(Vector3.one, Scale(first, "description/starSprite2"));
		Assert.Equal(Vector3.zero, Scale(first, "description/starSprite3"));
		Assert.Equal(Vector3.one, Scale(first, "description/starSprite3empty"));
		Assert.Equal(Vector3.zero, first.lockSprite.transform.localScale);
		// A level with no stored score shows 0.
		Assert.Equal("Highscore: 0", Text(Scenes.levels[1], "description/highscore"));

		// StartThisGame bypasses the setup screen. After half a second this level's own data is
		// loaded, the replay has stopped and the briefing shows the level title.
		first.StartThisGame();
		EngineHost.Run(0.5f);
		Assert.Same(first.gameData, Scenes.gameManager.gameLevelToLoad);
		Assert.False(Scenes.gameManager.IsInReplay());
		Assert.True(Scenes.briefing.gameObject.active);
		Assert.Equal("The Gate", Text(Scenes.briefing, "Title"));
	}

	[Fact]
	public void LockedLevelShowsItsLockAndNeitherItsButtonNorNextStartsIt()
	{
		// The Main scene builder is replaced, so Level 2 is locked every time the scene loads,
		// including after the level returns to it.
		EngineHost.RegisterScene("Main", () => { Scenes.BuildMain(); Scenes.levels[1].gameData.locked = true; });
		FinishLevel(0);
		// Six seconds after the finish, the end-of-level flow has run and the level list is built
		// again with the lock applied.
		EngineHost.Run(6f);
		scrGameLevelData locked = Scenes.levels[1];
		Assert.Equal(Vector3.one, locked.lockSprite.transform.localScale);
		// A locked level's picture is tinted mid grey and its lock sprite is shown at full scale.
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f), locked.imageSprite.Color);
		// With the next level locked, DoNextGame falls back to the title replay of Level 1.
		Scenes.setup.DoNextGame();
		EngineHost.Run(0.5f);
		Assert.True(Scenes.gameManager.IsInReplay());
		Assert.Equal("Level 1", Scenes.gameManager.GetCurrentLevelLayout().name);
		// Selecting the locked entry directly and pressing setup starts no loading screen, and the
		// replay keeps running.
		Scenes.levelList.ScrollPosition = 1f;
		Scenes.setup.DoGameSetupSingle();
		EngineHost.Run(0.5f);
		Assert.False(Scenes.loadingScreen.active);
		Assert.True(Scenes.gameManager.IsInReplay());
	}

	[Fact]
	public void SingleSetupCopiesWeaponsShowsLoadingThenBriefingPagesStartTheMatch()
	{
		Boot();
		// The default scroll position opens the first campaign, so DoGameSetupSingle then starts
		// Scenes.levels[0].
		Scenes.setup.ChooseCampaign();
		Scenes.setup.raceToggles[1].state = 1;
		Scenes.setup.DoGameSetupSingle();
		// The loading screen comes up at once, and the toggled race order is already copied into
		// the level's data before loading finishes.
		Assert.True(Scenes.loadingScreen.active);
		Assert.Equal(new[] { "Catapult", "Crossbow" }, Scenes.levels[0].gameData.raceSelections);
		EngineHost.Run(0.5f);
		string[] pages = Scenes.levels[0].gameData.descriptionStrings;
		Assert.Equal(pages[0], Text(Scenes.briefing, "Description"));
		Assert.Equal("The Gate", Text(Scenes.briefing, "Title"));
		// The button label is split into a capital sprite and a body sprite, so both are joined
		// before comparing. It reads NEXT on the first page and START on the last.
		Assert.Equal("NEXT", Text(Scenes.briefing, "Button/Capital") + Text(Scenes.briefing, "Button/Body"));
		Scenes.setup.NextLevelDescription();
		Assert.Equal(pages[1], Text(Scenes.briefing, "Description"));
		Assert.Equal("START", Text(Scenes.briefing, "Button/Capital") + Text(Scenes.briefing, "Button/Body"));
		Assert.False(Scenes.timeKeeper.b_gameStarted);
		// Paging past the last description closes the briefing and starts the match. The loading
		// screen goes off, the in-game panel comes up, the single-player camera object is used,
		// reflections are reduced and the orbit camera sits at the layout's first camera.
		Scenes.setup.NextLevelDescription();
		Assert.False(Scenes.briefing.gameObject.active);
		Assert.True(Scenes.timeKeeper.b_gameStarted);
		Assert.False(Scenes.loadingScreen.active);
		Assert.Same(Scenes.inGame, Current);
		Assert.True(Scenes.cameraIntro.goSingle.active);
		Assert.False(Scenes.cameraIntro.goVersus1.active);
		Assert.True(Scenes.stream.reducedReflections);
		Assert.Equal(Scenes.gameManager.GetCurrentLevelLayout().cameras[0].transform.position, Scenes.orbit.gameCamera.transform.position);
	}

	[Fact]
	public void MultiSetupStartsTheVersusHudAndALevelWithoutBriefingStartsAtOnce()
	{
		Boot();
		Scenes.setup.DoGameSetupMulti();
		// Multiplayer setup stores its own campaign list name as the last campaign.
		Assert.Equal("MultiPlayer_Standard", PlayerPrefs.GetString("lastCampaignSelected"));
		EngineHost.Run(0.5f);
		while (Scenes.briefing.gameObject.active) Scenes.setup.NextLevelDescription();
		// The loop above pages through however many briefing pages the versus level has, then the
		// Duel layout runs with both versus camera objects and not the single one.
		Assert.Equal("Duel", Scenes.gameManager.GetCurrentLevelLayout().name);
		Assert.True(Scenes.timeKeeper.b_gameStarted);
		Assert.False(Scenes.cameraIntro.goSingle.active);
		Assert.True(Scenes.cameraIntro.goVersus1.active && Scenes.cameraIntro.goVersus2.active);

		// With an empty description list there is no briefing, and the match starts right after
		// loading.
		Scenes.levels[0].gameData.descriptionStrings = new string[0];
		Scenes.setup.DoGameSetupSingle();
		EngineHost.Run(0.5f);
		Assert.False(Scenes.briefing.gameObject.active);
		Assert.True(Scenes.timeKeeper.b_gameStarted);
		Assert.True(Scenes.cameraIntro.goSingle.active);
	}

	[Fact]
	public void PauseTogglesTheMenuButtonsWithItsDebounceAndTheBackgroundPausesAMatch()
	{
		StartLevel(0);
		scrTimeKeeper keeper = Scenes.timeKeeper;
		EngineHost.Run(1.2f);
		keeper.Pause();
		Assert.True(keeper.b_paused);
		// Pausing sets timeScale to 0, shows the quit and restart buttons with their labels, and
		// hides the popup header.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(keeper.btnQuit[0].renderer.enabled && keeper.btnRestart[0].renderer.enabled && keeper.btnQuitTxt[0].renderer.enabled);
		Assert.False(keeper.lblPopupHeader.renderer.enabled);
		// A second press 0.5 s later is swallowed by the debounce. Another 0.6 s later (1.1 s
		// after the first press) it unpauses and restores timeScale 1.
		EngineHost.Run(0.5f);
		keeper.Pause();
		Assert.True(keeper.b_paused);
		EngineHost.Run(0.6f);
		keeper.Pause();
		Assert.False(keeper.b_paused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(keeper.btnQuit[0].renderer.enabled || keeper.btnRestart[0].renderer.enabled || keeper.btnRestartTxt[0].renderer.enabled);
		Assert.True(keeper.lblPopupHeader.renderer.enabled);

		// OnApplicationPause(true) pauses a running match, and a second call keeps it paused
		// instead of toggling it back.
		EngineHost.SendToAll("OnApplicationPause", true);
		Assert.True(keeper.b_paused);
		EngineHost.SendToAll("OnApplicationPause", true);
		Assert.True(keeper.b_paused);
	}

	[Fact]
	public void MatchClockCountsRealSecondsAndFormatsTheLabel()
	{
		StartLevel(0);
		scrTimeKeeper keeper = Scenes.timeKeeper;
		EngineHost.Run(2f, 0.1f);
		Assert.Equal(2f, keeper.GetGameTimeF(), 3);
		Assert.Equal(keeper.FormatTime(keeper.GetGameTimeF()), keeper.labelGameTime.Text);
		// At timeScale 0.1, one more second of running still adds a full second: 2 + 1 = 3. So the
		// clock counts unscaled time.
		Time.timeScale = 0.1f;
		EngineHost.Run(1f, 0.1f);
		Assert.Equal(3f, keeper.GetGameTimeF(), 3);
		// FormatTime cuts rather than rounds to one decimal, so 65.27 shows as 65.2s and 125 keeps
		// its ".0". FormatTimeShort drops the fraction, so 9.9 becomes 9s.
		Assert.Equal("65.2s", keeper.FormatTime(65.27f));
		Assert.Equal("125.0s", keeper.FormatTime(125f));
		Assert.Equal("9s", keeper.FormatTimeShort(9.9f));
	}

	/// <summary>
	/// A button group counts as shown when its first sprite's renderer is enabled, so the array
	/// must have at least one element.
	/// </summary>
	static bool Shown(SpriteBase[] buttons)
	{
		return buttons[0].renderer.enabled;
	}

	[Fact]
	public void TurnBasedStartListsOnlineLevelsAndTheOnlineMatchHasItsPauseButtons()
	{
		Boot();
		// With no held match, TurnBasedStart opens the Async_Standard level list.
		Scenes.setup.TurnBasedStart();
		Assert.Equal("Async_Standard", Current.name);
		Scenes.setup.DoGameSetupAsync();
		Assert.True(scrGameLevelAsyncManager.IsAsyncActive());
		EngineHost.Run(0.5f);
		Assert.Equal("The Gate Online", Text(Scenes.briefing, "Title"));
		while (Scenes.briefing.gameObject.active) Scenes.setup.NextLevelDescription();
		Assert.True(Scenes.timeKeeper.b_gameStarted);
		Assert.NotNull(Scenes.gameManager.GetCurrentLevelLayout().teams[0].asyncManager);
		scrTimeKeeper keeper = Scenes.timeKeeper;
		EngineHost.Run(1.2f);
		keeper.Pause();
		Assert.False(Shown(keeper.btnAsync) || Shown(keeper.btnRestart) || Shown(keeper.btnAsyncRemove));
		// While a match is paused, the online pause menu offers matches, resign and quit; restart,
		// remove and the plain async button stay hidden.
		Assert.True(Shown(keeper.btnQuit) && Shown(keeper.btnAsyncMatches) && Shown(keeper.btnAsyncResign));
		// Waiting 1.1 s clears the pause debounce, so the next Pause unpauses, and the unpaused
		// overlay shows only btnAsync.
		EngineHost.Run(1.1f);
		keeper.Pause();
		Assert.True(Shown(keeper.btnAsync));
		Assert.False(Shown(keeper.btnAsyncMatches) || Shown(keeper.btnAsyncResign) || Shown(keeper.btnQuit));
		// After resigning, the pause menu offers remove in place of resign.
		keeper.ResignAsyncGame();
		EngineHost.Run(1.1f);
		keeper.Pause();
		Assert.True(Shown(keeper.btnAsyncRemove));
		Assert.False(Shown(keeper.btnAsyncResign));
		// TurnBasedStart called while paused unpauses and returns to the turn-based list.
		Scenes.setup.TurnBasedStart();
		Assert.False(keeper.b_paused);
		Assert.Equal("Async_Standard", Current.name);
	}

	[Fact]
	public void OnThePhoneAHeldMatchContinuesOnItsLevelButAnUnknownOneDoesNothing()
	{
		Boot();
		Application.platform = RuntimePlatform.IPhonePlayer;
		scrGameLevelAsyncManager matches = Scenes.timeKeeper.GetComponent<scrGameLevelAsyncManager>();
		// The held match points at an entry the scene does not contain. TurnBasedStart then leaves
		// async off and the title replay keeps running.
		matches.heldMatch = new GameLevelAsyncData { levelToLoadObjectPath = "Persistent/GameSetup/Menus/Async_Standard/List/Gone" };
		Scenes.setup.TurnBasedStart();
		EngineHost.Run(0.5f);
		Assert.False(scrGameLevelAsyncManager.IsAsyncActive());
		Assert.True(Scenes.gameManager.IsInReplay());
		Assert.Same(Scenes.mainMenu, Current);

		// With a path to a real entry, the held match starts loading at once. The replay is still
		// running at 0.2 s and is replaced by the online level by 0.7 s.
		matches.heldMatch.levelToLoadObjectPath = "Persistent/GameSetup/Menus/Async_Standard/List/The Gate Online";
		Scenes.setup.TurnBasedStart();
		Assert.True(Scenes.loadingScreen.active);
		Assert.True(scrGameLevelAsyncManager.IsAsyncActive());
		EngineHost.Run(0.2f);
		Assert.True(Scenes.gameManager.IsInReplay());
		EngineHost.Run(0.5f);
		Assert.False(Scenes.gameManager.IsInReplay());
		Assert.Equal("The Gate Online", Text(Scenes.briefing, "Title"));

		// Without a held match, TurnBasedStart falls back to opening the list.
		matches.heldMatch = null;
		Scenes.setup.TurnBasedStart();
		Assert.Equal("Async_Standard", Current.name);
	}
}
