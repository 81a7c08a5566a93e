// Stand-in for small UnityEngine enums (the Unity engine is not on these machines): Space,
// SendMessageOptions, RuntimePlatform, FontStyle, AnimatorCullingMode.
namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum RuntimePlatform
	{
		Android = 11
	}

	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1
	}
}
