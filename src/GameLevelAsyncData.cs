/// <summary>
/// A turn-based match as the match service hands it over: the path of its level object.
/// </summary>
public class GameLevelAsyncData {
	public string levelToLoadObjectPath;
}
