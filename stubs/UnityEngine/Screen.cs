// Stand-in for UnityEngine.Screen (the Unity engine is not on these machines): a fixed 1280x720
// landscape screen.
namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height }; }
		}
	}

	public struct Resolution
	{
		public int width { get; set; }

		public int height { get; set; }
	}
}
