/// <summary>
/// Two play states, Playing (0, the default value) and Paused.
/// </summary>
public enum UVT_PlayState
{
	Playing = 0,
	Paused = 1,
}
