// Stand-in for UnityEngine.WrapMode (the Unity engine is not on these machines): how a curve or animation carries on
// past its ends.
namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}
}
