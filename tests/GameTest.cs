using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine with the example's scenes registered.</summary>
public abstract class GameTest
{
	protected GameTest()
	{
		EngineHost.Reset();
		EngineHost.log = TextWriter.Null;
		Scenes.Register();
	}

	/// <summary>Loads the main scene and runs until the title replay stands.</summary>
	protected static void Boot()
	{
		EngineHost.LoadScene("Main");
		EngineHost.Run(1f);
	}

	/// <summary>Boots, opens the free campaign and starts the level at that place in its list; with
	/// startMatch it pages through the briefing and the match starts too.</summary>
	protected static scrGameLevelLayout StartLevel(int index, bool startMatch = true)
	{
		Boot();
		Scenes.setup.ChooseCampaign();
		Scenes.levelList.ScrollPosition = index;
		Scenes.setup.DoGameSetupSingle();
		EngineHost.Run(0.5f);
		while (startMatch && Scenes.briefing.gameObject.active) Scenes.setup.NextLevelDescription();
		return Scenes.gameManager.GetCurrentLevelLayout();
	}

	protected static string Text(Component parent, string path)
	{
		return parent.transform.Find(path).GetComponent<SpriteText>().Text;
	}

	/// <summary>The settings key of a level of the level scene, as the game stores its highscore and stars.</summary>
	protected static string Key(string layout)
	{
		return Scenes.LevelScene.GetHashCode() + "." + layout.GetHashCode();
	}
}
