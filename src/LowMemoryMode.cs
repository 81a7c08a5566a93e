/// <summary>
/// Three memory modes, from Disabled (0) through Normal to BruteForce (2).
/// </summary>
public enum LowMemoryMode
{
	Disabled = 0,
	Normal = 1,
	BruteForce = 2,
}
