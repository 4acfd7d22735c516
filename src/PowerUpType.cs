/// <summary>
/// The power-up a shot carries; red shots blast a wider area.
/// </summary>
public enum PowerUpType {
	pu_None,
	pu_Red
}
