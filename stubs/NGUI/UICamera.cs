// Stand-in for NGUI's UICamera (the NGUI UI library is not on these machines): put on the UI camera,
// it hands pointer input to the UI as NGUI does. The example and the tests drive the pointer through
// Press, Drag and Release (there is no renderer to ray-cast into, so Press names the object under
// the pointer, or null for empty screen). A press on an object that is active in the hierarchy and
// has an enabled collider, and whose own UIWidget, if it has one, is enabled, sends it OnPress(true);
// any other press goes to fallThrough. Drags send
// OnDragStart once, then OnDrag(delta); the release sends OnDragEnd after a drag, OnPress(false),
// then OnClick unless the pointer was dragged. Every message goes to the pressed object, without
// requiring a receiver. The engine's mouse follows the same pointer.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject fallThrough;
	public static Camera currentCamera;
	public static Vector2 lastTouchPosition;

	static GameObject pressedObject;
	static bool dragged;

	/// <summary>
	/// Puts the pointer down at screenPos on target (null: empty screen). Returns whether the press
	/// hit target rather than falling through.
	/// </summary>
	public static bool Press(GameObject target, Vector2 screenPos)
	{
		lastTouchPosition = screenPos;
		Host.SetMouse(0, true, screenPos);
		currentCamera = ((UICamera)FindObjectOfType(typeof(UICamera))).GetComponent<Camera>();
		Collider col = target != null && target.activeInHierarchy ? target.GetComponent<Collider>() : null;
		UIWidget widget = target != null ? target.GetComponent<UIWidget>() : null;
		bool hit = col != null && col.enabled && (widget == null || widget.enabled);
		pressedObject = hit ? target : fallThrough;
		dragged = false;
		Send("OnPress", true);
		return hit;
	}

	/// <summary>
	/// Moves the held pointer by delta (screen pixels).
	/// </summary>
	public static void Drag(Vector2 delta)
	{
		lastTouchPosition += delta;
		Host.SetMouse(0, true, lastTouchPosition);
		if (!dragged)
		{
			dragged = true;
			Send("OnDragStart", null);
		}
		Send("OnDrag", delta);
	}

	/// <summary>
	/// Lifts the pointer where it stands.
	/// </summary>
	public static void Release()
	{
		Host.SetMouse(0, false, lastTouchPosition);
		if (dragged)
		{
			Send("OnDragEnd", null);
		}
		Send("OnPress", false);
		if (!dragged)
		{
			Send("OnClick", null);
		}
		pressedObject = null;
	}

	static void Send(string message, object value)
	{
		if (pressedObject != null)
		{
			pressedObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
