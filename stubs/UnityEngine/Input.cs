// Stand-in for UnityEngine.Input (the Unity engine is not on these machines): keys and mouse buttons
// set by the host; a change shows as GetKeyDown/GetKeyUp on the next frame. No touch screen: touches
// is empty and the mouse stands for the finger.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		static readonly HashSet<KeyCode> set = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static Vector3 nextMousePosition;

		public static Vector3 mousePosition { get; private set; }

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}

		internal static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld)
			{
				set.Add(key);
			}
			else
			{
				set.Remove(key);
			}
		}

		internal static void SetMouse(int button, bool isHeld, Vector3 position)
		{
			SetKey(KeyCode.Mouse0 + button, isHeld);
			nextMousePosition = position;
		}

		internal static void Latch()
		{
			down.Clear();
			up.Clear();
			foreach (KeyCode k in set)
			{
				if (!held.Contains(k))
				{
					down.Add(k);
				}
			}
			foreach (KeyCode k in held)
			{
				if (!set.Contains(k))
				{
					up.Add(k);
				}
			}
			held.Clear();
			held.UnionWith(set);
			mousePosition = nextMousePosition;
		}

		internal static void Reset()
		{
			set.Clear();
			held.Clear();
			down.Clear();
			up.Clear();
			mousePosition = nextMousePosition = Vector3.zero;
		}
	}

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}
}
