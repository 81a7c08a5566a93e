/// <summary>
/// Two play directions with lowercase names: forward is 0, backward is 1.
/// </summary>
public enum UVT_PlayDirection
{
	forward = 0,
	backward = 1,
}
