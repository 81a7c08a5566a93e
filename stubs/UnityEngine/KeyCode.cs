// Stand-in for UnityEngine.KeyCode (the Unity engine is not on these machines): the keys the scripts
// read, with Unity's values.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97,
		D = 100,
		S = 115,
		W = 119,
		X = 120,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		LeftControl = 306,
		Mouse0 = 323
	}
}
