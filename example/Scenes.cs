// The scenes the scripts expect, built in code as the engine would load them from the editor's files:
// the main scene (kept across loads) and the level scene "Castle". Art is left out: sprites and text are
// blank placeholders that only keep their state.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scenes
{
	/// <summary>
	/// Both the registered level scene and every level's sceneToLoad use this name, so the two
	/// always match.
	/// </summary>
	public const string LevelScene = "Castle";

	/// <summary>
	/// These fields are filled while the scenes are built and stay null before that; Program reads
	/// them to drive and inspect the game.
	/// </summary>
	public static scrGameManager gameManager;
	public static scrTimeKeeper timeKeeper;
	public static scrGameSetup setup;
	public static UIPanelManager menus;
	public static UIPanel mainMenu, playerMenu, playerMenuIpad, campaignMenu, scoreSingle, scoreDouble, inGame, goldWeapons;
	public static UIPanel briefing;
	public static UIScrollList campaignList, levelList, multiList, asyncList;
	public static scrCampaignData freeCampaign, paidCampaign;
	public static scrGameLevelData[] levels;
	public static scrCameraIntro cameraIntro;
	public static scrOrbitCameraController orbit;
	public static GameObject loadingScreen;
	public static scrAudioMute sfx;
	public static scrAudioSequencer music;
	public static scrStreamSelector stream;
	public static btnPanelControl campaignsButton;

	/// <summary>Registers both scenes; the game starts in "Main".</summary>
	public static void Register()
	{
		EngineHost.RegisterScene("Main", BuildMain);
		EngineHost.RegisterScene(LevelScene, BuildCastle);
	}

	/// <summary>A new object under the parent, with the named path of plain objects above it.</summary>
	public static GameObject Make(Transform parent, string path, params Type[] types)
	{
		// Every part but the last is looked up under the current parent, or made as a plain
		// object, and becomes the next parent; only the last part gets the components. Example:
		// "Button/Capital" then "Button/Body" under the same parent share one "Button".
		string[] parts = path.Split('/');
		for (int i = 0; i < parts.Length - 1; i++)
		{
			// With a null parent there is no lookup, so each intermediate part becomes a new root
			// object.
			Transform found = parent == null ? null : parent.Find(parts[i]);
			parent = found != null ? found : Make(parent, parts[i]).transform;
		}
		GameObject go = new GameObject(parts[parts.Length - 1], types);
		go.transform.parent = parent;
		return go;
	}

	public static T Add<T>(Transform parent, string path) where T : Component
	{
		// The new object was made with T as its component, so GetComponent finds it.
		return Make(parent, path, typeof(T)).GetComponent<T>();
	}

	static UIPanel Panel(string name)
	{
		// Parented under menus and inactive at first.
		UIPanel panel = Add<UIPanel>(menus.transform, name);
		panel.gameObject.active = false;
		return panel;
	}

	static btnPanelControl Control(Transform parent, string name, UIPanelManager manager, UIPanel panel)
	{
		btnPanelControl control = Add<btnPanelControl>(parent, name);
		control.panelManager = manager;
		control.panel = panel;
		return control;
	}

	static scrPanelControlSequencer Sequence(Transform parent, string name, UIPanel panel)
	{
		scrPanelControlSequencer sequence = Add<scrPanelControlSequencer>(parent, name);
		// A single "Bring In" control that always targets the menus manager and the given panel.
		sequence.controls = new[] { Control(sequence.transform, "Bring In", menus, panel) };
		return sequence;
	}

	static void Level(GameLevelData data, string layout, string title, bool versus)
	{
		// Every level shares these numbers; only layout, title and versus differ. levelToEnable
		// names the layout object that Layout builds under the same name in the level scene.
		data.sceneToLoad = LevelScene;
		data.levelToEnable = layout;
		data.levelName = title;
		data.objectiveString = "Bring the tower down";
		data.startAmmo = 12;
		data.destroyTower = true;
		data.scorePoints = 10;
		data.timeLimit = 180;
		data.versus = versus;
		data.descriptionStrings = new[] { "Their tower stands across the field: bring it down.", "Their blocks score double, your own cost half." };
		data.timeGoal = 60;
		data.accuracyGoal = 50;
		data.scoreGoal = 200;
	}

	static scrGameLevelData LevelButton(UIScrollList list, string layout, string title, bool versus)
	{
		scrGameLevelData button = Add<scrGameLevelData>(list.transform, title);
		Level(button.gameData, layout, title, versus);
		// Lock and image sprites, six star sprites and the high score text; Program reads the
		// stars and the high score by these paths.
		button.lockSprite = Add<PackedSprite>(button.transform, "Lock");
		button.imageSprite = Add<UIButton>(button.transform, "Image");
		foreach (string star in new[] { "starSprite1", "starSprite2", "starSprite3", "starSprite1Empty", "starSprite2Empty", "starSprite3empty" })
			Add<PackedSprite>(button.transform, "description/" + star);
		Add<SpriteText>(button.transform, "description/highscore");
		// Appending keeps sceneItems in the order the buttons are built.
		list.sceneItems = Append(list.sceneItems, button.gameObject);
		return button;
	}

	static T[] Append<T>(T[] items, T item)
	{
		// items.Length is read first, so items must not be null. Example: [a, b] plus c resizes to
		// three and stores c at index 2.
		Array.Resize(ref items, items.Length + 1);
		items[items.Length - 1] = item;
		return items;
	}

	static UIScrollList LevelList(string panelName)
	{
		// The new list sits under a new hidden panel; Campaign later finds that panel as the
		// list's parent.
		return Add<UIScrollList>(Panel(panelName).transform, "List");
	}

	static scrCampaignData Campaign(string name, string pack, UIPanel levels)
	{
		// Cards go under campaignList, which must be set first. The ID lowercases the name and
		// drops spaces: "The Border" gives "campaign.theborder".
		scrCampaignData card = Add<scrCampaignData>(campaignList.transform, name);
		card.iapPackName = pack;
		card.campaignGcID = "campaign." + name.ToLower().Replace(" ", "");
		card.pnlLevelSelect = levels;
		card.lockSprite = Add<PackedSprite>(card.transform, "Lock");
		card.button = Add<UIButton>(card.transform, "Button");
		card.buyText = Add<SpriteText>(card.transform, "Buy");
		Add<SpriteText>(card.transform, "description/highscore");
		Add<SpriteText>(card.transform, "description/starCount");
		campaignList.sceneItems = Append(campaignList.sceneItems, card.gameObject);
		return card;
	}

	static void ScorePanel(UIPanel panel, int players)
	{
		string[] labels = { "name", "score", "accuracy", "accuracy bonus", "time", "time bonus", "total", "highscore",
			"aim multiplier", "coin amount", "score target", "accuracy target", "time target" };
		// One player gets flat "player/player 1 <label>" texts plus a next button, aim-assist
		// heading and star sprites; more players get a "player N" group each, so two players make
		// 26 texts from the 13 labels.
		if (players == 1)
		{
			Add<UIButton>(panel.transform, "btnNext");
			Add<SpriteText>(panel.transform, "btnNext/pgrade_label");
			Add<SpriteText>(panel.transform, "Headings/aimassist");
			foreach (string star in new[] { "starSprite1", "starSprite2", "starSprite3", "starSprite1Empty", "starSprite2Empty", "starSprite3empty" })
				Add<PackedSprite>(panel.transform, "player/" + star);
			foreach (string label in labels) Add<SpriteText>(panel.transform, "player/player 1 " + label);
			return;
		}
		for (int p = 1; p <= players; p++)
			foreach (string label in labels) Add<SpriteText>(panel.transform, "player " + p + "/player " + p + " " + label);
	}

	/// <summary>
	/// One-element arrays in the shape the time keeper's fields take; Texts adds " text", so "Quit"
	/// becomes "Quit text".
	/// </summary>
	static SpriteBase[] Buttons(Transform parent, string name)
	{
		return new SpriteBase[] { Add<UIButton>(parent, name) };
	}

	static SpriteText[] Texts(Transform parent, string name)
	{
		return new[] { Add<SpriteText>(parent, name + " text") };
	}

	static Animation IntroCamera(Transform parent, string name)
	{
		// A camera with a four-second "fly" clip, starting inactive.
		Animation animation = Make(parent, name, typeof(Camera), typeof(Animation)).GetComponent<Animation>();
		animation.AddClip(new AnimationClip { name = "fly", length = 4f }, "fly");
		animation.gameObject.active = false;
		return animation;
	}

	/// <summary>The main scene: managers, cameras, audio and every menu, under one object that is kept
	/// across level loads.</summary>
	public static void BuildMain()
	{
		GameObject root = new GameObject("Persistent");
		// Everything in the main scene is built under this root, which DontDestroyOnLoad keeps
		// when the level scene loads.
		Object.DontDestroyOnLoad(root);
		Transform r = root.transform;

		timeKeeper = Add<scrTimeKeeper>(r, "TimeKeeper");
		timeKeeper.gameObject.AddComponent<scrGameLevelAsyncManager>();
		gameManager = Add<scrGameManager>(r, "GameManager");
		sfx = Add<scrAudioMute>(r, "Sound Effects");
		// Four blank clips, so sound indexes 0 to 3 pass scrAudioMute's range check.
		sfx.sounds = new[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() };
		music = Add<scrAudioSequencer>(r, "Music");
		music.themeMusic = new AudioClip { name = "theme" };
		music.levelMusic = new AudioClip { name = "battle" };
		Make(r, "Streaming", typeof(scrCacheStreamingSceneAssetBundle));
		stream = Add<scrStreamSelector>(r, "Reflections");

		orbit = Add<scrOrbitCameraController>(r, "Game Camera");
		// The same camera is handed to the intro cameras below.
		orbit.gameCamera = orbit.gameObject.AddComponent<Camera>();

		setup = Add<scrGameSetup>(r, "GameSetup");
		Transform s = setup.transform;
		loadingScreen = Make(s, "Loading Screen");
		loadingScreen.active = false;
		setup.loadingScreen = loadingScreen;
		// Must come before the Panel calls, which parent under menus.
		menus = Add<UIPanelManager>(s, "Menus");
		setup.panelManager = menus;
		setup.mainMenu = mainMenu = Panel("Main Menu");
		setup.playerMenu = playerMenu = Panel("Player Menu");
		setup.playerMenuIpad = playerMenuIpad = Panel("Player Menu Ipad");
		setup.realmMenu = Panel("Realm Menu");
		campaignMenu = Panel("Campaigns");
		campaignList = setup.campaignList = Add<UIScrollList>(campaignMenu.transform, "List");
		// Both player menus get a Campaigns control to the campaign menu; only the phone one is
		// kept for Program to tap.
		campaignsButton = Control(playerMenu.transform, "Campaigns", menus, campaignMenu);
		Control(playerMenuIpad.transform, "Campaigns", menus, campaignMenu);

		levelList = setup.levelListSingle = LevelList("Campaign1_Levels");
		// Two free levels, The Gate then The Keep, chained by nextLevel; The Keep is given none.
		levels = new[] { LevelButton(levelList, "Level 1", "The Gate", false), LevelButton(levelList, "Level 2", "The Keep", false) };
		levels[0].nextLevel = levels[1];
		UIScrollList paidLevels = LevelList("Campaign2_Levels");
		LevelButton(paidLevels, "Level 3", "The Return", false);
		// LevelList put each list under its panel, so the card's level panel is the list's parent.
		// The free card has an empty pack name, and the card order is The Border, then The Return.
		freeCampaign = Campaign("The Border", "", levelList.transform.parent.GetComponent<UIPanel>());
		freeCampaign.levels = levels;
		paidCampaign = Campaign("The Return", "campaign2.purchased", paidLevels.transform.parent.GetComponent<UIPanel>());
		// The paid card's one level is the button LevelButton added to that list.
		paidCampaign.levels = new[] { paidLevels.sceneItems[0].GetComponent<scrGameLevelData>() };
		multiList = setup.levelListMulti = LevelList("MultiPlayer_Standard");
		LevelButton(multiList, "Duel", "The Duel", true);
		asyncList = setup.levelListAsync = LevelList("Async_Standard");
		// Only the online list's button carries the scrGameLevelAsyncData marker.
		LevelButton(asyncList, "Level 1", "The Gate Online", false).gameObject.AddComponent<scrGameLevelAsyncData>();

		inGame = Panel("In Game");
		Transform hud = inGame.transform;
		// The in-game HUD: clock, pause, and one-element button and text arrays for the time
		// keeper.
		timeKeeper.labelGameTime = Add<SpriteText>(hud, "Time");
		timeKeeper.btnPause = Add<UIButton>(hud, "Pause");
		timeKeeper.btnQuit = Buttons(hud, "Quit");
		timeKeeper.btnQuitTxt = Texts(hud, "Quit");
		timeKeeper.btnRestart = Buttons(hud, "Restart");
		timeKeeper.btnRestartTxt = Texts(hud, "Restart");
		timeKeeper.btnAsync = Buttons(hud, "Async");
		timeKeeper.btnAsyncTxt = Texts(hud, "Async");
		timeKeeper.btnAsyncMatches = Buttons(hud, "Matches");
		timeKeeper.btnAsyncMatchesTxt = Texts(hud, "Matches");
		timeKeeper.btnAsyncResign = Buttons(hud, "Resign");
		timeKeeper.btnAsyncResignTxt = Texts(hud, "Resign");
		timeKeeper.btnAsyncRemove = Buttons(hud, "Remove");
		timeKeeper.btnAsyncRemoveTxt = Texts(hud, "Remove");
		timeKeeper.lblPopupHeader = Add<SpriteText>(hud, "Popup Header");
		// Kept local: only the intro cameras receive it.
		UIPanel endGame = Panel("End Game");
		scoreSingle = setup.scoreSingle = Panel("Score Single");
		ScorePanel(scoreSingle, 1);
		scoreDouble = setup.scoreDouble = Panel("Score Double");
		ScorePanel(scoreDouble, 2);
		goldWeapons = Panel("Gold Weapons");

		UIPanelManager briefings = Add<UIPanelManager>(s, "Briefings");
		setup.levelDescripManager = briefings;
		// A separate panel manager for the briefing, which starts inactive; Program reads its
		// Title, Description and Button texts.
		setup.levelDescripPanel = briefing = Add<UIPanel>(briefings.transform, "Briefing");
		briefing.gameObject.active = false;
		setup.levelDescripLabel = Add<SpriteText>(briefing.transform, "Description");
		setup.levelTitleLabel = Add<SpriteText>(briefing.transform, "Title");
		setup.levelButtonCapital = Add<SpriteText>(briefing.transform, "Button/Capital");
		setup.levelButtonBody = Add<SpriteText>(briefing.transform, "Button/Body");

		setup.raceToggles = new[] { Add<UIStateToggleBtn>(s, "Weapon 1"), Add<UIStateToggleBtn>(s, "Weapon 2") };
		foreach (UIStateToggleBtn toggle in setup.raceToggles) toggle.states = new[] { "Catapult", "Crossbow" };
		// Three HUD roots, each with an inventory; the intro cameras get the same roots for single
		// play and each side of a duel.
		GameObject single = Make(s, "HUD Single"), left = Make(s, "HUD Left"), right = Make(s, "HUD Right");
		setup.inventorySingle = Add<scrProjectileInventory>(single.transform, "Inventory");
		setup.inventoryDoubleLeft = Add<scrProjectileInventory>(left.transform, "Inventory");
		setup.inventoryDoubleRight = Add<scrProjectileInventory>(right.transform, "Inventory");
		// Index 0 leads to the single-player score panel, index 1 to the two-player one.
		setup.victorySequences = new[] { Sequence(s, "Victory Single", scoreSingle), Sequence(s, "Victory Double", scoreDouble) };
		setup.goldWeaponSequence = Sequence(s, "Gold Weapon Sequence", goldWeapons);
		setup.messageBox = Add<scrPopupDialog>(s, "Message Box");
		setup.messageBox.titleLabel = Add<SpriteText>(setup.messageBox.transform, "Title");
		setup.messageBox.messageLabel = Add<SpriteText>(setup.messageBox.transform, "Message");
		setup.messageBox.gameObject.SetActiveRecursively(false);

		cameraIntro = Add<scrCameraIntro>(r, "Intro Cameras");
		cameraIntro.camClips = new[] { IntroCamera(cameraIntro.transform, "Intro 1"), IntroCamera(cameraIntro.transform, "Intro 2") };
		cameraIntro.gameCamera = orbit.gameCamera;
		cameraIntro.gameCameraController = orbit;
		cameraIntro.stream = stream;
		cameraIntro.pnlManager = menus;
		cameraIntro.pnlInGame = inGame;
		cameraIntro.pnlEndGame = endGame;
		cameraIntro.goSingle = single;
		cameraIntro.goVersus1 = left;
		cameraIntro.goVersus2 = right;

		// The default level uses the same data as The Gate.
		Level(gameManager.defaultGameLevelToLoad, "Level 1", "The Gate", false);
		scrStartupAnimator intro = Add<scrStartupAnimator>(r, "Startup");
		intro.begun = 0.5f;
		intro.bringin = new[] { menus };
		intro.panels = new[] { mainMenu };
	}

	/// <summary>
	/// Set by BuildCastle before its Layout calls; Team and Catapult read them, so both must exist
	/// first.
	/// </summary>
	public static GameObject floater, bulletPrefab;

	/// <summary>The level scene: a layout per level, each with the played team's catapult and the enemy
	/// tower of breakable blocks; the duel has a second played team.</summary>
	public static void BuildCastle()
	{
		// The explosion and the stone are made into prefabs; the stone's emitter is the explosion
		// prefab's.
		GameObject explosion = EngineHost.MakePrefab(new GameObject("Explosion", typeof(ParticleEmitter)));
		GameObject bullet = bulletPrefab = new GameObject("Stone", typeof(Rigidbody), typeof(BoxCollider), typeof(scrBullet));
		bullet.collider.size = Vector3.one * 0.5f;
		scrBullet stone = bullet.GetComponent<scrBullet>();
		stone.explosionEmitter = explosion.particleEmitter;
		stone.explosionRadius = 0.4f;
		stone.destroyBullet = true;
		EngineHost.MakePrefab(bullet);

		// A root-level, inactive floater template that every team references.
		scrSpriteTextFloater template = Add<scrSpriteTextFloater>(null, "Score Floater");
		template.sprite = template.gameObject.AddComponent<SpriteText>();
		template.gameObject.active = false;
		floater = template.gameObject;

		// Tower block counts: 6, 12 and 18 for the three campaign levels, 4 for the duel.
		Layout("Level 1", 6, false);
		Layout("Level 2", 12, false);
		Layout("Level 3", 18, false);
		Layout("Duel", 4, true);
	}

	static scrTowerBehaviour Team(Transform layout, string name, float x)
	{
		scrTowerBehaviour team = Add<scrTowerBehaviour>(layout, name);
		team.transform.position = new Vector3(x, 0f, 0f);
		team.floater = floater.GetComponent<scrSpriteTextFloater>();
		return team;
	}

	static void Catapult(scrTowerBehaviour team)
	{
		team.control = Add<scrCatapultBehaviour>(team.transform, "Catapult");
		// One unit above the team's origin; the projectile comes from the stone prefab and the
		// player name from the team object, e.g. "Player", "Red" or "Blue".
		team.control.transform.localPosition = new Vector3(0f, 1f, 0f);
		team.control.projectile = bulletPrefab.GetComponent<scrProjectile>();
		team.playerNameString = team.name;
	}

	static void Blocks(scrTowerBehaviour team, int count)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject block = Make(team.transform, "Block " + (i + 1), typeof(Rigidbody), typeof(BoxCollider), typeof(scrCrumble3));
			// Two columns, x = i % 2, rows from integer i / 2: block 1 at (0, 0.5), block 2 at (1,
			// 0.5), block 3 at (0, 1.5); six blocks make three rows. Kinematic bodies are not
			// moved by physics; even indexes are rock, odd wood.
			block.transform.localPosition = new Vector3(i % 2, 0.5f + i / 2, 0f);
			block.rigidbody.isKinematic = true;
			block.GetComponent<scrCrumble3>().surfaceSound = i % 2 == 0 ? SurfaceSoundType.ss_Rock : SurfaceSoundType.ss_Wood;
		}
	}

	static void Layout(string name, int blocks, bool versus)
	{
		// A root object named as levelToEnable names it; the played team stands at x 0 and the
		// enemy at x 20.
		scrGameLevelLayout layout = Add<scrGameLevelLayout>(null, name);
		Camera view = Add<Camera>(layout.transform, "View");
		view.transform.position = new Vector3(-8f, 6f, -12f);
		scrTowerBehaviour home = Team(layout.transform, versus ? "Red" : "Player", 0f);
		Catapult(home);
		scrTowerBehaviour enemy = Team(layout.transform, versus ? "Blue" : "Enemy Tower", 20f);
		Blocks(enemy, blocks);
		// In a duel both sides get a catapult and a tower, and both catapults rise to local y 3,
		// above the top row (y 1.5) of a four-block tower.
		if (versus)
		{
			Catapult(enemy);
			Blocks(home, blocks);
			home.control.transform.localPosition = enemy.control.transform.localPosition = new Vector3(0f, 3f, 0f);
		}
		else enemy.cannotWin = true;
		// Home first: Program reads teams[0] as the played team.
		layout.teams = new[] { home, enemy };
		layout.cameras = new[] { view };
		// Teams start inactive with their children; the layout root itself stays active.
		foreach (scrTowerBehaviour team in layout.teams) team.gameObject.SetActiveRecursively(false);
	}
}
