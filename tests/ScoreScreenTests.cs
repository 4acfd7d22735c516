/*
 * Tests that play or fake the end of a match and check what the score screens show, save and do
 * next. Score feeds one player's results straight into DoScores, skipping play, while Label and
 * Lit read the single-player panel back. Each test starts from StartLevel, Boot or
 * MenuFlowTests.FinishLevel and drives time with EngineHost.Run so that screen changes and loads
 * can finish.
 */
using UnityEngine;
using Xunit;

public class ScoreScreenTests : GameTest
{
	static string Label(string name)
	{
		return Text(Scenes.scoreSingle, "player/player 1 " + name);
	}

	/// <summary>
	/// A bonus of -1 leaves it to be worked out from accuracy or elapsed time, -99 blocks it to 0,
	/// and any other value is shown as given, as the tests below show.
	/// </summary>
	static void Score(int score, float accuracy, int accBonus, int timeBonus)
	{
		Scenes.setup.DoScores(1, new[] { "Player" }, new[] { score }, new[] { accuracy }, new[] { accBonus }, new[] { timeBonus }, new[] { 0 }, Scenes.levels[0].gameData);
	}

	/// <summary>
	/// A star counts as lit only when its sprite is at full unit scale.
	/// </summary>
	static bool Lit(int star)
	{
		return Scenes.scoreSingle.transform.Find("player/starSprite" + star).localScale == Vector3.one;
	}

	[Fact]
	public void LastShotEndsTheMatchIntoTheScoreScreenThenSlowMotionEnds()
	{
		// Ending the level leaves the game in slow motion at 0.1 until the 6 second run below
		// restores 1.25.
		MenuFlowTests.FinishLevel(0);
		Assert.True(Scenes.timeKeeper.b_gameOver);
		Assert.Equal(0.1f, Time.timeScale);
		Assert.Same(Scenes.scoreSingle, MenuFlowTests.Current);
		Assert.False(Scenes.setup.inventorySingle.gameObject.active);
		Assert.Equal("20", Label("score"));
		Assert.Equal("100.0%", Label("accuracy"));
		Assert.Equal("5,000", Label("accuracy bonus"));
		Assert.Equal("5,000", Label("time bonus"));
		// The total is 20 + 5,000 + 5,000 = 10,020, times an aim multiplier of 1.
		Assert.Equal("10,020", Label("total"));
		Assert.Equal("Aim Assist - On", Text(Scenes.scoreSingle, "Headings/aimassist"));
		Assert.Equal("x 1", Label("aim multiplier"));
		Assert.Equal("10", Label("coin amount"));
		Assert.Equal("> 200", Label("score target"));
		Assert.Equal("< 60s", Label("time target"));
		Assert.True(Scenes.scoreSingle.transform.Find("player/player 1 highscore").renderer.enabled);
		// A score of 20 falls short of the "> 200" target, so only the accuracy and time stars
		// light and 2 is saved as stars0.
		Assert.False(Lit(1));
		Assert.True(Lit(2) && Lit(3));
		Assert.Equal(10, PlayerPrefs.GetInt("coins"));
		Assert.Equal(10020, PlayerPrefs.GetInt(Key("Level 1") + ".highscore0"));
		Assert.Equal(2, PlayerPrefs.GetInt(Key("Level 1") + ".stars0"));
		EngineHost.Run(6f);
		Assert.Equal(1.25f, Time.timeScale);
	}

	[Fact]
	public void VersusEndShowsBothPlayersOnTheDoubleScorePanel()
	{
		Boot();
		Scenes.setup.DoGameSetupMulti();
		EngineHost.Run(0.5f);
		while (Scenes.briefing.gameObject.active) Scenes.setup.NextLevelDescription();
		scrGameLevelLayout layout = Scenes.gameManager.GetCurrentLevelLayout();
		// Red's bonus is blocked with -99 and Blue's is given as 1,234; emptying Red's ammo ends
		// the match.
		layout.teams[0].accBonus = -99;
		layout.teams[1].accBonus = 1234;
		layout.teams[0].ammo = 0;
		EngineHost.Run(0.1f);
		Assert.Same(Scenes.scoreDouble, MenuFlowTests.Current);
		string[] expected = { "Red", "0", "0.0%", "0", "0", "Blue", "0", "0.0%", "1,234", "1,234" };
		string[] labels = { "name", "score", "accuracy", "accuracy bonus", "total" };
		for (int i = 0; i < expected.Length; i++)
		{
			// Entries 0 to 4 belong to player 1 and entries 5 to 9 to player 2, so i % 5 picks the
			// label.
			string player = "player " + (i / 5 + 1);
			Assert.Equal(expected[i], Text(Scenes.scoreDouble, player + "/" + player + " " + labels[i % 5]));
		}
	}

	[Fact]
	public void AccuracyBonusBandsAndGivenOrBlockedBonuses()
	{
		StartLevel(0);
		Score(0, 1f, -99, -1);
		Assert.Equal("0", Label("accuracy bonus"));
		// A blocked bonus also keeps the accuracy star dark, even at 100% accuracy.
		Assert.False(Lit(2));
		Score(0, 0.4f, 1234, -1);
		Assert.Equal("1,234", Label("accuracy bonus"));
		// The bands step up at 0.5, 0.75 and 0.9: each pair of values either side of a step gets a
		// different bonus.
		float[] accuracies = { 0.49f, 0.5f, 0.74f, 0.75f, 0.89f, 0.9f, 1f };
		string[] bonuses = { "0", "1,000", "1,000", "2,500", "2,500", "5,000", "5,000" };
		for (int i = 0; i < accuracies.Length; i++)
		{
			Score(0, accuracies[i], -1, -1);
			Assert.Equal(bonuses[i], Label("accuracy bonus"));
		}
	}

	[Fact]
	public void TimeBonusBandsGivenOrBlockedAndTheTimeStarStaysEarned()
	{
		StartLevel(0);
		EngineHost.Run(59f, 0.5f);
		Score(0, 0f, -1, -99);
		Assert.Equal("59.0s", Label("time"));
		Assert.Equal("0", Label("time bonus"));
		// Blocking the time bonus with -99 keeps the time star dark.
		Assert.False(Lit(3));
		Score(0, 0f, -1, 777);
		Assert.Equal("777", Label("time bonus"));
		Assert.True(Lit(3));
		// Starting from 59 seconds the waits add up to about 59, 70, 85 and 95 seconds, which fall
		// in the 5,000, 2,500, 1,000 and 0 bands.
		float[] waits = { 0f, 11f, 15f, 10f };
		string[] bonuses = { "5,000", "2,500", "1,000", "0" };
		for (int i = 0; i < waits.Length; i++)
		{
			EngineHost.Run(waits[i], 0.5f);
			Score(0, 0f, -1, -1);
			Assert.Equal(bonuses[i], Label("time bonus"));
		}
		// Once given, the time star stays lit and its target reads done even after the bonus drops
		// to 0.
		Assert.True(Lit(3));
		Assert.Equal(" done", Label("time target"));
	}

	[Fact]
	public void AimAssistOffTriplesTheTotalAndTheHighscoreAndStarsAreKeptOnlyWhenBeaten()
	{
		StartLevel(0);
		string key = Key("Level 1");
		SpriteText newHigh = Scenes.scoreSingle.transform.Find("player/player 1 highscore").GetComponent<SpriteText>();
		Score(1002050, 0f, -99, -99);
		Assert.Equal("1,002,050", Label("total"));
		Assert.True(newHigh.renderer.enabled);
		Assert.True(Lit(1));
		Assert.Equal(1, PlayerPrefs.GetInt(key + ".stars0"));
		// A lower score hides the new-highscore mark but the star already earned stays lit.
		Score(0, 0f, -99, -99);
		Assert.False(newHigh.renderer.enabled);
		Assert.True(Lit(1));
		Assert.Equal(" done", Label("score target"));
		// Equalling the saved highscore does not count as beating it.
		Score(1002050, 0f, -99, -99);
		Assert.False(newHigh.renderer.enabled);
		Assert.Equal(1002050, PlayerPrefs.GetInt(key + ".highscore0"));

		PlayerPrefs.SetInt("toggleAimAssist", 0);
		// With aim assist off the multiplier is 3, so 400,000 becomes 1,200,000, a new highscore
		// that is saved.
		Score(400000, 0f, -99, -99);
		Assert.Equal("1,200,000", Label("total"));
		Assert.Equal("Aim Assist - Off", Text(Scenes.scoreSingle, "Headings/aimassist"));
		Assert.Equal("x 3", Label("aim multiplier"));
		Assert.True(newHigh.renderer.enabled);
		Assert.Equal(1200000, PlayerPrefs.GetInt(key + ".highscore0"));
	}

	[Fact]
	public void LevelDoneReturnsToTheLastCampaignListOverATitleReplay()
	{
		MenuFlowTests.FinishLevel(0);
		// Leaving the score screen restores normal speed and shows the loading screen before the
		// campaign level list appears.
		Scenes.setup.LevelDone();
		Assert.Equal(1.25f, Time.timeScale);
		Assert.True(Scenes.loadingScreen.active);
		EngineHost.Run(0.5f);
		Assert.Equal("Campaign1_Levels", MenuFlowTests.Current.name);
		Assert.True(Scenes.gameManager.IsInReplay());
		Assert.Equal("Level 1", Scenes.gameManager.GetCurrentLevelLayout().name);
		Assert.False(Scenes.timeKeeper.b_inGame);
		Assert.Equal(0, Scenes.timeKeeper.GetGameTime());
		Assert.False(Scenes.stream.reducedReflections);
		// The level's description now shows the highscore saved by the finished match.
		Assert.Equal("Highscore: 10,020", Text(Scenes.levels[0], "description/highscore"));
	}

	[Fact]
	public void NextGameStartsTheNextLevelAndAfterTheLastOneReturnsToTheMenus()
	{
		MenuFlowTests.FinishLevel(0);
		Transform next = Scenes.scoreSingle.transform.Find("btnNext");
		// The Next button shows while another level follows.
		Assert.True(next.renderer.enabled);
		Scenes.setup.DoNextGame();
		Assert.Equal(1.25f, Time.timeScale);
		EngineHost.Run(0.5f);
		Assert.Equal("The Keep", Text(Scenes.briefing, "Title"));
		while (Scenes.briefing.gameObject.active) Scenes.setup.NextLevelDescription();
		scrGameLevelLayout layout = Scenes.gameManager.GetCurrentLevelLayout();
		Assert.Equal("Level 2", layout.name);
		layout.teams[0].ammo = 1;
		MenuFlowTests.Shoot(layout, 0);
		// After Level 2, the last level here, the Next button hides and DoNextGame goes back to
		// the level list instead.
		Assert.False(next.renderer.enabled);
		Scenes.setup.DoNextGame();
		EngineHost.Run(0.5f);
		Assert.True(Scenes.gameManager.IsInReplay());
		Assert.Equal("Campaign1_Levels", MenuFlowTests.Current.name);
	}

	[Fact]
	public void ReplayAndRestartReloadTheLevelAsAFreshMatch()
	{
		MenuFlowTests.FinishLevel(0);
		Scenes.setup.ReplayLevel();
		Assert.Equal(1.25f, Time.timeScale);
		EngineHost.Run(0.5f);
		Assert.False(Scenes.gameManager.IsInReplay());
		Assert.Equal("The Gate", Text(Scenes.briefing, "Title"));
		while (Scenes.briefing.gameObject.active) Scenes.setup.NextLevelDescription();
		EngineHost.Run(1.2f);
		Scenes.timeKeeper.Pause();
		// Restarting from pause clears the pause and ends the current match before the briefing
		// reopens with the clock at 0.
		Scenes.setup.RestartLevel();
		Assert.False(Scenes.timeKeeper.b_paused);
		Assert.True(Scenes.timeKeeper.b_gameOver);
		EngineHost.Run(0.5f);
		Assert.True(Scenes.briefing.gameObject.active);
		Assert.False(Scenes.gameManager.IsInReplay());
		Assert.Equal(0, Scenes.timeKeeper.GetGameTime());
	}

	[Fact]
	public void QuitFromThePauseMenuEndsTheMatchAndDoReplayMinusOneReplaysTheLastLevel()
	{
		StartLevel(0);
		EngineHost.Run(1.2f);
		Scenes.timeKeeper.Pause();
		Scenes.setup.QuitLevel();
		Assert.False(Scenes.timeKeeper.b_paused);
		Assert.True(Scenes.timeKeeper.b_gameOver);
		EngineHost.Run(0.5f);
		Assert.True(Scenes.gameManager.IsInReplay());
		Assert.Equal("Campaign1_Levels", MenuFlowTests.Current.name);

		// With the list scrolled to 1, DoReplay(-1) brings back the replay of Level 2 after
		// DoReplay(0) left replay mode.
		Scenes.levelList.ScrollPosition = 1f;
		Scenes.setup.DoGameSetupSingle();
		EngineHost.Run(0.5f);
		Scenes.setup.DoReplay(0);
		EngineHost.Run(0.5f);
		Assert.False(Scenes.gameManager.IsInReplay());
		Scenes.setup.DoReplay(-1);
		EngineHost.Run(0.5f);
		Assert.True(Scenes.gameManager.IsInReplay());
		Assert.Equal("Level 2", Scenes.gameManager.GetCurrentLevelLayout().name);
	}

	[Fact]
	public void CampaignTotalsAreReportedAndAllStarsCelebrateOnceThenTheNextLevelIsGold()
	{
		// Pretending to run on iPhone with Game Center signed in lets the campaign score and
		// achievement be reported.
		Application.platform = RuntimePlatform.IPhonePlayer;
		GameCenterBinding.available = GameCenterBinding.authenticated = true;
		// Level 2 is preset with a 1,000 highscore and 3 stars, so the reported campaign total is
		// 10,020 + 1,000 = 11,020.
		PlayerPrefs.SetInt(Key("Level 2") + ".highscore0", 1000);
		PlayerPrefs.SetInt(Key("Level 2") + ".stars0", 3);
		PlayerPrefs.SetInt(Key("Level 1") + ".starScore0", 1);
		Material gold = new Material();
		Renderer part = null;
		EngineHost.RegisterScene(Scenes.LevelScene, () =>
		{
			Scenes.BuildCastle();
			// The part hangs under Level 2 with two materials, and its swapper is set to replace
			// only index 1 with gold.
			part = Scenes.Make(GameObject.Find("Level 2").transform, "Part", typeof(MeshRenderer), typeof(scrGoldWeaponMaterialSwapper)).renderer;
			part.materials = new[] { new Material(), new Material() };
			part.GetComponent<scrGoldWeaponMaterialSwapper>().swapThisMaterialIndex = new[] { 1 };
			part.GetComponent<scrGoldWeaponMaterialSwapper>().toThisMaterial = gold;
		});
		MenuFlowTests.FinishLevel(0);
		EngineHost.Run(6f);
		Assert.Equal(11020, GameCenterBinding.scores["campaign.theborder"]);
		Assert.Equal(100f, GameCenterBinding.achievements["campaign.theborder.stars"], 3);
		// The gold weapons screen shows first; after bringing the score screen back, a second
		// UpdateScores leaves it in place.
		Assert.Same(Scenes.goldWeapons, MenuFlowTests.Current);
		Scenes.menus.BringIn(Scenes.scoreSingle);
		Scenes.freeCampaign.UpdateScores(true);
		EngineHost.Run(1f);
		Assert.Same(Scenes.scoreSingle, MenuFlowTests.Current);

		Scenes.setup.DoNextGame();
		EngineHost.Run(0.5f);
		// Starting the next level swaps only the listed material index to gold.
		Assert.Same(gold, part.materials[1]);
		Assert.NotSame(gold, part.materials[0]);
	}
}
