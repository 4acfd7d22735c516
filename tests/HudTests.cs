using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class HudTests : GameTest
{
	/// <summary>
	/// Refused is the settings key that blocks the automatic sign-in, and Url is the address the
	/// other-games link opens.
	/// </summary>
	const string Refused = "player.refused.gamecenter", Url = "http://studio.example/wordpress/other-games/";

	[Fact]
	public void ScoreScrollerEasesToItsTargetAndSnapsToZero()
	{
		scrScoreScroller s = new GameObject("Score").AddComponent<scrScoreScroller>();
		s.lblScore = Scenes.Add<SpriteText>(s.transform, "Label");
		s.prefix = "$";
		EngineHost.Step(0.1f);
		// With a target of 12050, one 0.1 s step shows $6,025, half the way, comma-grouped and
		// prefixed; after 10 s the label has reached the target.
		s.SetScore(12050);
		EngineHost.Step(0.1f);
		Assert.Equal("$6,025", s.lblScore.Text);
		EngineHost.Run(10f);
		Assert.Equal("$12,050", s.lblScore.Text);
		// Setting zero shows $0 after a single step instead of easing down.
		s.SetScore(0);
		EngineHost.Step(0.1f);
		Assert.Equal("$0", s.lblScore.Text);
	}

	[Fact]
	public void StatisticsLabelsShowTheCounters()
	{
		scrStatistics st = new GameObject("Stats").AddComponent<scrStatistics>();
		// Every SpriteText field of the script gets a label named after the field, filled by
		// reflection so no label is left null.
		foreach (FieldInfo f in typeof(scrStatistics).GetFields())
			if (f.FieldType == typeof(SpriteText)) f.SetValue(st, Scenes.Add<SpriteText>(st.transform, f.Name));
		st.i_maxMultiplier = 7;
		st.i_bonusCount = new[] { 1, 2, 3, 4 };
		st.i_bonusMax = new[] { 5, 6, 7, 8 };
		st.i_monsterCount = new[] { 10, 20, 30, 40 };
		st.i_rainbowCount = new[] { 1, 0, 2, 0 };
		st.i_flickHighscore = 900;
		st.UpdateStatStrings();
		// The expected texts trace as follows. Blown is bonusCount[0]/bonusMax[0] and tranced is
		// bonusCount[3]/bonusMax[3]. Blue, pink and purple are monsterCount[2], [0] and [1], and
		// total is all four (10+20+30+40 = 100). tripleR is rainbowCount[2].
		Assert.Equal("x7", st.maxMultiplier.Text);
		Assert.Equal("1/5", st.blown.Text);
		Assert.Equal("4/8", st.tranced.Text);
		Assert.Equal("30", st.blueM.Text);
		Assert.Equal("10", st.pinkM.Text);
		Assert.Equal("20", st.purpleM.Text);
		Assert.Equal("100", st.totalM.Text);
		Assert.Equal("2", st.tripleR.Text);
		Assert.Equal("900", st.flickHighscore.Text);
	}

	[Fact]
	public void FormatScoreGroupsDigitsInThrees()
	{
		Assert.Equal("0", scrScoreKeeper.FormatScore(0));
		Assert.Equal("999", scrScoreKeeper.FormatScore(999));
		// Zeros inside a group are kept, so 1005 gives 1,005, and a negative score gives an empty
		// string.
		Assert.Equal("1,005", scrScoreKeeper.FormatScore(1005));
		Assert.Equal("1,050", scrScoreKeeper.FormatScore(1050));
		Assert.Equal("12,000,345", scrScoreKeeper.FormatScore(12000345));
		Assert.Equal("", scrScoreKeeper.FormatScore(-5));
	}

	static int SignIns(bool login = true)
	{
		// Counts the sign-in requests a new score keeper makes during its first 0.1 s step, with
		// gcLogin set before that step.
		int before = GameCenterBinding.signInRequests;
		new GameObject("Keeper").AddComponent<scrScoreKeeper>().gcLogin = login;
		EngineHost.Step(0.1f);
		return GameCenterBinding.signInRequests - before;
	}

	[Fact]
	public void ScoreKeeperSignsInAtStartOnPhoneUnlessRefusedOrSignedIn()
	{
		// On the phone, with Game Center available, not refused and not yet signed in, one request
		// is made. Each later case removes one of these conditions and gets none.
		Application.platform = RuntimePlatform.IPhonePlayer;
		GameCenterBinding.available = true;
		Assert.Equal(1, SignIns());
		Assert.Equal(0, SignIns(false));
		PlayerPrefs.SetInt(Refused, 1);
		Assert.Equal(0, SignIns());
		PlayerPrefs.SetInt(Refused, 0);
		GameCenterBinding.authenticated = true;
		Assert.Equal(0, SignIns());
		GameCenterBinding.authenticated = GameCenterBinding.available = false;
		Assert.Equal(0, SignIns());
		GameCenterBinding.available = true;
		Application.platform = RuntimePlatform.Android;
		Assert.Equal(0, SignIns());
	}

	[Fact]
	public void LeaderboardClearsTheRefusalAndAchievementsReportOnPhoneOnly()
	{
		scrScoreKeeper k = new GameObject("Keeper").AddComponent<scrScoreKeeper>();
		PlayerPrefs.SetInt(Refused, 1);
		// Showing the leaderboard clears the refusal even while Game Center is unavailable, but
		// shows no board then. Once available, it shows a board ending in .tutorial.01 and asks
		// for sign-in.
		k.ShowLeaderboard();
		Assert.Equal(0, PlayerPrefs.GetInt(Refused, 1));
		Assert.Null(GameCenterBinding.shownLeaderboard);
		GameCenterBinding.available = true;
		k.ShowLeaderboard();
		Assert.EndsWith(".tutorial.01", GameCenterBinding.shownLeaderboard);
		Assert.Equal(1, GameCenterBinding.signInRequests);
		// Achievements are reported only on the phone, at 100, and each report there asks for
		// sign-in again.
		k.SetAchievement("castle.down");
		Assert.Empty(GameCenterBinding.achievements);
		Application.platform = RuntimePlatform.IPhonePlayer;
		k.SetAchievement("castle.down");
		Assert.Equal(100f, GameCenterBinding.achievements["castle.down"]);
		Assert.Equal(2, GameCenterBinding.signInRequests);
	}

	[Fact]
	public void OtherGamesLinkOpensInTheBrowserOrOnPhoneInAWebPage()
	{
		scrScoreKeeper k = new GameObject("Keeper").AddComponent<scrScoreKeeper>();
		StringWriter w = new StringWriter();
		// The log goes to a StringWriter. Off the phone the link passes through OpenURL, which the
		// stub logs; on the phone it is shown in a web page with the [web page] prefix.
		EngineHost.log = w;
		k.ShowLorriTec();
		Application.platform = RuntimePlatform.IPhonePlayer;
		k.ShowLorriTec();
		Assert.Equal(new[] { "open URL: " + Url, "[web page] " + Url }, w.ToString().TrimEnd().Split(w.NewLine));
	}

	static scrVolumeSlideControl Sliders()
	{
		scrVolumeSlideControl c = null;
		// Both sliders are assigned inside EngineHost.Build, so they are in place before the
		// control first runs.
		EngineHost.Build(() =>
		{
			c = new GameObject("Volume", typeof(scrVolumeSlideControl)).GetComponent<scrVolumeSlideControl>();
			c.music = Scenes.Add<UISlider>(c.transform, "Music");
			c.sfx = Scenes.Add<UISlider>(c.transform, "Sfx");
		});
		return c;
	}

	[Fact]
	public void VolumeSlidersRestoreTheSavedVolumesAndSaveAndApplyMovedOnes()
	{
		// The saved volumes are set before booting, so the sliders start from them and the music
		// source reads 0.2.
		PlayerPrefs.SetFloat("volumeMusic", 0.2f);
		PlayerPrefs.SetFloat("volumeSfx", 0.7f);
		Boot();
		scrVolumeSlideControl c = Sliders();
		Assert.Equal(0.2f, c.music.defaultValue);
		Assert.Equal(0.7f, c.sfx.Value);
		Assert.Equal(0.2f, Scenes.music.GetComponent<AudioSource>().volume);
		// Each changed handler saves its slider's value and sets the matching audio source's
		// volume.
		c.music.Value = 0.9f;
		c.VolumeChangedMusic();
		c.sfx.Value = 0.1f;
		c.VolumeChangedSfx();
		Assert.Equal(0.9f, PlayerPrefs.GetFloat("volumeMusic"));
		Assert.Equal(0.9f, Scenes.music.GetComponent<AudioSource>().volume);
		Assert.Equal(0.1f, PlayerPrefs.GetFloat("volumeSfx"));
		Assert.Equal(0.1f, Scenes.sfx.GetComponent<AudioSource>().volume);
	}

	[Fact]
	public void VolumeSlidersStartAtHalfSaveWithoutAudioAndReloadWhenShown()
	{
		scrVolumeSlideControl c = Sliders();
		// With nothing saved and no scene booted, a slider starts at 0.5, and a change is still
		// saved.
		Assert.Equal(0.5f, c.music.Value);
		c.music.Value = 0.8f;
		c.VolumeChangedMusic();
		Assert.Equal(0.8f, PlayerPrefs.GetFloat("volumeMusic"));
		// Hiding and showing the control reloads the saved sfx volume into its slider.
		c.gameObject.active = false;
		PlayerPrefs.SetFloat("volumeSfx", 0.3f);
		c.gameObject.active = true;
		Assert.Equal(0.3f, c.sfx.defaultValue);
	}

	static Camera Mirrored(out scrTvOutListener tv)
	{
		Camera cam = null;
		scrTvOutListener l = null;
		// The child camera starts inactive, and a step runs before mirroring starts, so the test
		// expects the change to reach that inactive camera.
		EngineHost.Build(() =>
		{
			l = new GameObject("Cameras", typeof(scrTvOutListener)).GetComponent<scrTvOutListener>();
			cam = Scenes.Add<Camera>(l.transform, "Hud");
			cam.gameObject.active = false;
		});
		tv = l;
		EngineHost.Step(0.1f);
		EtceteraTwoManager.RaiseMirroringStarted();
		return cam;
	}

	[Fact]
	public void TvOutShrinksTheCamerasWhileMirroringAndRestoresThem()
	{
		Camera cam = Mirrored(out _);
		// Mirroring shrinks the view to a band 0.75 high with 0.125 above and below, at field of
		// view 45. Stopping restores 60 and the full screen.
		Assert.Equal(45f, cam.fieldOfView, 3);
		Assert.Equal(new Rect(0f, 0.125f, 1f, 0.75f), cam.rect);
		EtceteraTwoManager.RaiseMirroringStopped();
		Assert.Equal(60f, cam.fieldOfView, 3);
		Assert.Equal(new Rect(0f, 0f, 1f, 1f), cam.rect);
	}

	[Fact]
	public void TvOutUsesTheIphone4BandAndADisabledListenerIgnoresEvents()
	{
		iPhoneSettings.generation = iPhoneGeneration.iPhone4;
		scrTvOutListener tv;
		Camera cam = Mirrored(out tv);
		// On iPhone4 the band is 0.85 high with 0.075 each side, at field of view 51. With the
		// listener's object inactive, the stop event changes nothing.
		Assert.Equal(51f, cam.fieldOfView, 3);
		Assert.Equal(new Rect(0f, 0.075f, 1f, 0.85f), cam.rect);
		tv.gameObject.active = false;
		EtceteraTwoManager.RaiseMirroringStopped();
		Assert.Equal(51f, cam.fieldOfView, 3);
	}

	[Fact]
	public void ActivateTabBringsInItsPanelEachTimeItIsShown()
	{
		UIPanelManager m = null;
		UIPanel a = null, b = null;
		GameObject tab = null;
		EngineHost.Build(() =>
		{
			m = Scenes.Add<UIPanelManager>(null, "Tabs");
			a = Scenes.Add<UIPanel>(m.transform, "A");
			b = Scenes.Add<UIPanel>(m.transform, "B");
			UIPanelTab t = Scenes.Add<UIPanelTab>(null, "Tab A");
			t.panelManager = m;
			t.panel = a;
			t.gameObject.AddComponent<scrActivateTab>().tabButton = t;
			tab = t.gameObject;
		});
		// Bringing in B hides A. Hiding and showing the tab's object then brings A back and hides
		// B, so the tab acts each time it is shown.
		m.BringIn(b);
		Assert.False(a.gameObject.active);
		tab.active = false;
		tab.active = true;
		Assert.True(a.gameObject.active);
		Assert.False(b.gameObject.active);
	}

	static Material[] Queued(int queue, int[] queues, int count)
	{
		// Gives a new scrSetRenderQueue the chosen number of fresh materials and a queue list,
		// then steps once so it can apply them.
		scrSetRenderQueue q = new GameObject("Glow").AddComponent<scrSetRenderQueue>();
		q.queue = queue;
		q.queues = queues;
		Material[] m = new Material[count];
		for (int i = 0; i < count; i++) m[i] = new Material();
		q.renderer.sharedMaterials = m;
		EngineHost.Step(0.1f);
		return m;
	}

	[Fact]
	public void SetRenderQueueGivesEachMaterialItsQueueAtStart()
	{
		// With queues given, material i gets queues[i]; the third queue goes unused and queue, 1
		// here, plays no part.
		Material[] m = Queued(1, new[] { 3100, 3200, 3300 }, 2);
		Assert.Equal(3100, m[0].renderQueue);
		Assert.Equal(3200, m[1].renderQueue);
	}

	[Fact]
	public void SetRenderQueueWithoutQueuesSetsTheFirstAndWithoutMaterialsNothing()
	{
		// With an empty list, queue goes to the first material only and the second is left at
		// 2000. With no materials, the step runs without error.
		Material[] m = Queued(3000, new int[0], 2);
		Assert.Equal(3000, m[0].renderQueue);
		Assert.Equal(2000, m[1].renderQueue);
		Assert.Empty(Queued(3000, new[] { 1 }, 0));
	}

	[Fact]
	public void GoldWeaponSwapperPutsGoldInItsSlotsWhenTheLevelStarts()
	{
		Material gold = new Material();
		MeshRenderer r = null;
		// The level scene is re-registered with a three-material catapult. The campaign's gold
		// weapons key is set, so starting level 0 puts gold in slots 0 and 2 and leaves slot 1.
		EngineHost.RegisterScene(Scenes.LevelScene, () =>
		{
			Scenes.BuildCastle();
			GameObject cat = GameObject.Find("Level 1").transform.Find("Player/Catapult").gameObject;
			r = cat.AddComponent<MeshRenderer>();
			r.sharedMaterials = new[] { new Material(), new Material(), new Material() };
			scrGoldWeaponMaterialSwapper s = cat.AddComponent<scrGoldWeaponMaterialSwapper>();
			s.swapThisMaterialIndex = new[] { 0, 2 };
			s.toThisMaterial = gold;
		});
		PlayerPrefs.SetInt("campaign.theborder.goldweapons", 1);
		StartLevel(0);
		Material[] m = r.sharedMaterials;
		Assert.Same(gold, m[0]);
		Assert.NotSame(gold, m[1]);
		Assert.Same(gold, m[2]);
	}

	[Fact]
	public void ForceBallBowlsTheBallOnceAtTheNextPhysicsStep()
	{
		ForceBall f = new GameObject("Bowler").AddComponent<ForceBall>();
		f.ball = new GameObject("Ball").AddComponent<Rigidbody>();
		f.ball.useGravity = false;
		f.ball.mass = 2f;
		f.bowl = true;
		// With bowl set, the first step leaves the ball at rest. Set again, the next step brings
		// its z velocity to 50 and clears bowl, and a third step adds nothing.
		EngineHost.Step(0.1f);
		Assert.Equal(0f, f.ball.velocity.z);
		f.bowl = true;
		EngineHost.Step(0.1f);
		Assert.Equal(50f, f.ball.velocity.z);
		Assert.False(f.bowl);
		EngineHost.Step(0.1f);
		Assert.Equal(50f, f.ball.velocity.z);
	}
}
