// Stand-in for NGUI's UICenterOnChild (the NGUI UI library is not on these machines): a scrolling
// wheel whose children are its entries. The wheel's resting local position is its centre;
// CenterOn moves the wheel so that the given child sits on that centre. Pressed (it needs a
// collider) and dragged, the wheel follows the pointer, and at the end of the drag it centres on
// the child nearest the centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	Vector3 center;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Awake()
	{
		center = transform.localPosition;
	}

	public void CenterOn(Transform target)
	{
		mCenteredObject = target.gameObject;
		transform.localPosition = center - target.localPosition;
	}

	void OnDrag(Vector2 delta)
	{
		transform.localPosition += (Vector3)delta;
	}

	void OnDragEnd()
	{
		Transform nearest = null;
		float best = float.MaxValue;
		foreach (Transform child in transform)
		{
			float distance = (transform.localPosition + child.localPosition - center).sqrMagnitude;
			if (child.gameObject.activeSelf && distance < best)
			{
				best = distance;
				nearest = child;
			}
		}
		CenterOn(nearest);
	}
}
