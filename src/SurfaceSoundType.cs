/// <summary>
/// Which impact sound a piece makes when a shot scores on it.
/// </summary>
public enum SurfaceSoundType {
	ss_Rock,
	ss_Wood,
	ss_Explosive
}
