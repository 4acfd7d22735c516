// The start: plays the engine's part (loads the main scene, runs frames, loads levels when the scripts ask)
// and a player's taps on the buttons, and prints what the screen shows at each step. Every number comes
// from the game's own scripts.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Step length for every Run and Step call: one frame at 30 frames a second.
	/// </summary>
	const float Frame = 1f / 30f;

	public static void Main(string[] args)
	{
		// Log output reaches the console only when "--log" is among the arguments; otherwise
		// TextWriter.Null drops it.
		EngineHost.log = Array.IndexOf(args, "--log") >= 0 ? Console.Out : TextWriter.Null;
		EngineHost.Reset();
		// Set before the main scene loads, so any script reading them while loading sees an iPhone
		// 4.
		Application.platform = RuntimePlatform.IPhonePlayer;
		iPhoneSettings.generation = iPhoneGeneration.iPhone4;
		Scenes.Register();
		EngineHost.LoadScene("Main");

		EngineHost.Run(1f, Frame);
		scrGameManager manager = Scenes.gameManager;
		Say("boot", "title replay of '" + manager.GetCurrentLevelLayout().name + "' (replay: " + manager.IsInReplay() + ")");

		Scenes.setup.PressPlay();
		Say("tap Play", "");
		Scenes.campaignsButton.OnMouseUp();
		Say("tap Campaigns", "");
		// Text and Stars use Transform.Find, which gives null for a missing path, so a missing
		// child ends the run with a NullReferenceException.
		foreach (scrCampaignData card in new[] { Scenes.freeCampaign, Scenes.paidCampaign })
			Console.WriteLine("    card '" + card.name + "': " + (card.unlocked ? "open" : "locked, " + card.buyText.Text)
				+ ", " + Text(card.transform, "description/highscore") + ", stars " + Text(card.transform, "description/starCount"));

		// Set before each ChooseCampaign: 1 goes with the second card added ("The Return"), 0 with
		// the first.
		Scenes.campaignList.ScrollPosition = 1f;
		Scenes.setup.ChooseCampaign();
		Say("choose 'The Return'", "(no purchase saved: stays locked)");
		Scenes.campaignList.ScrollPosition = 0f;
		Scenes.setup.ChooseCampaign();
		Say("choose 'The Border'", "");
		PrintLevels();

		Scenes.levelList.ScrollPosition = 0f;
		Scenes.setup.DoGameSetupSingle();
		Console.WriteLine("> tap the first level: loading screen " + (Scenes.loadingScreen.active ? "up" : "down"));
		EngineHost.Run(0.5f, Frame);
		// Prints each briefing page and advances it until the briefing object goes inactive.
		while (Scenes.briefing.gameObject.active)
		{
			Console.WriteLine("    briefing '" + Text(Scenes.briefing.transform, "Title") + "': " + Text(Scenes.briefing.transform, "Description")
				+ " [" + Text(Scenes.briefing.transform, "Button/Capital") + Text(Scenes.briefing.transform, "Button/Body") + "]");
			Scenes.setup.NextLevelDescription();
		}
		Say("match started", "loading screen " + (Scenes.loadingScreen.active ? "up" : "down"));

		// Scenes.Layout stores the played team first and the enemy second.
		scrTowerBehaviour player = manager.GetCurrentLevelLayout().teams[0];
		scrTowerBehaviour enemy = manager.GetCurrentLevelLayout().teams[1];
		// At most 30 shots, each at the first enemy block in child order with lives left;
		// Array.Find gives null once none is left, so game over must come first.
		for (int shot = 1; !Scenes.timeKeeper.b_gameOver && shot <= 30; shot++)
		{
			scrCrumble3 aim = Array.Find(enemy.GetComponentsInChildren<scrCrumble3>(), block => block.lives > 0);
			player.control.SetTarget(aim.transform.position, true);
			// Longer than the catapult's default 1.5 s flightTime, so the stone has landed before
			// the score is read.
			EngineHost.Run(2f, Frame);
			Console.WriteLine("    shot " + shot + " at " + aim.name + ": score " + player.GetScore() + ", ammo " + player.ammo
				+ ", clock " + Scenes.timeKeeper.labelGameTime.Text);
		}
		EngineHost.Step(Frame);
		Say("level over", "time scale " + Time.timeScale + " (slow motion)");
		Transform score = Scenes.scoreSingle.transform;
		// Children named "player/player 1 <label>", as Scenes.ScorePanel builds them for one
		// player.
		foreach (string label in new[] { "score", "accuracy", "accuracy bonus", "time", "time bonus", "aim multiplier", "total", "coin amount" })
			Console.WriteLine("    " + label + ": " + Text(score, "player/player 1 " + label));
		Console.WriteLine("    " + Text(score, "Headings/aimassist") + "; new highscore shown: " + score.Find("player/player 1 highscore").renderer.enabled
			+ "; stars: " + Stars(score, "player/") + "; coins saved: " + PlayerPrefs.GetInt("coins", 0));

		EngineHost.Run(6f, Frame);
		Console.WriteLine("> after the slow motion: time scale " + Time.timeScale);
		Scenes.setup.LevelDone();
		EngineHost.Run(0.5f, Frame);
		Say("tap Menu", "");
		PrintLevels();
	}

	static void Say(string step, string note)
	{
		// The true argument includes inactive panels in the search; the first active one in child
		// order is printed, or "none".
		UIPanel panel = Array.Find(Scenes.menus.GetComponentsInChildren<UIPanel>(true), p => p.gameObject.active);
		Console.WriteLine("> " + step + ": panel '" + (panel != null ? panel.name : "none") + "' " + note);
	}

	static void PrintLevels()
	{
		foreach (scrGameLevelData level in Scenes.levels)
			Console.WriteLine("    level '" + level.gameData.levelName + "': " + (level.gameData.locked ? "locked" : "open") + ", "
				+ Text(level.transform, "description/highscore") + ", stars " + Stars(level.transform, "description/"));
	}

	static string Text(Transform parent, string path)
	{
		return parent.Find(path).GetComponent<SpriteText>().Text;
	}

	/// <summary>
	/// Counts filled star sprites scaled to Vector3.one; path needs its trailing "/" because the
	/// sprite names are appended directly. Scales one, one and zero give 2.
	/// </summary>
	static int Stars(Transform parent, string path)
	{
		int stars = 0;
		foreach (string star in new[] { "starSprite1", "starSprite2", "starSprite3" })
			if (parent.Find(path + star).localScale == Vector3.one) stars++;
		return stars;
	}
}
