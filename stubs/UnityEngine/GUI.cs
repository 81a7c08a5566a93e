// Stand-in for UnityEngine's immediate-mode GUI and gizmos (the Unity engine is not on these machines):
// GUI, GUIContent, GUIStyle, Gizmos and Font draw nothing; a modal window runs its contents function.
namespace UnityEngine
{
	public class GUI
	{
		public delegate void WindowFunction(int id);

		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style)
		{
			func(id);
			return clientRect;
		}
	}

	public class GUIContent
	{
		public static GUIContent none = new GUIContent();
	}

	public class GUIStyle
	{
		public static GUIStyle none
		{
			get { return new GUIStyle(); }
		}
	}

	public sealed class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}

	public sealed class Font : Object
	{
		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
		{
		}
	}
}
