// Stand-in for UnityEngine.LayerMask (the Unity engine is not on these machines): a bit mask of layers that passes
// as an int.
namespace UnityEngine
{
	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}
}
