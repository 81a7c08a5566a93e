// Stand-in for NGUI's UICenterOnChild (the NGUI UI library is not on these machines): a vertical
// scrolling wheel (the only kind the game has) whose children are its entries. The wheel's resting
// local height is its centre; CenterOn moves the wheel up or down so that the given child sits on
// that centre. Pressed (it needs a collider) and dragged, the wheel follows the pointer up and
// down, and at the end of the drag it centres on the child nearest the centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	float center;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Awake()
	{
		center = transform.localPosition.y;
	}

	public void CenterOn(Transform target)
	{
		mCenteredObject = target.gameObject;
		Vector3 position = transform.localPosition;
		position.y = center - target.localPosition.y;
		transform.localPosition = position;
	}

	void OnDrag(Vector2 delta)
	{
		transform.localPosition += new Vector3(0f, delta.y, 0f);
	}

	void OnDragEnd()
	{
		Transform nearest = null;
		float best = float.MaxValue;
		foreach (Transform child in transform)
		{
			float distance = Mathf.Abs(transform.localPosition.y + child.localPosition.y - center);
			if (child.gameObject.activeSelf && distance < best)
			{
				best = distance;
				nearest = child;
			}
		}
		CenterOn(nearest);
	}
}
