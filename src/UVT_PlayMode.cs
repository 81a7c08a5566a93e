/// <summary>
/// Four play modes: Once (the zero default), Loop, PingPong and Random.
/// </summary>
public enum UVT_PlayMode
{
	Once = 0,
	Loop = 1,
	PingPong = 2,
	Random = 3,
}
