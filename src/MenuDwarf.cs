using UnityEngine;

/// <summary>
/// The menu carousel copy of a cart, standing in for the CartBase the DwarfSelector removes from
/// it. A tap scrolls the carousel to this dwarf; a drag past maxDelta of the screen height is
/// handed to the carousel instead.
/// </summary>
public class MenuDwarf : MonoBehaviour
{
	public float maxDelta = 0.2f;
	public string niceName;
	public CartBase connectedDwarf;
	public Transform[] wheels;

	private DwarfSelector scrollView;
	private bool countAsPress;
	private Vector2 totalDelta;

	public void SetScrollView(DwarfSelector view)
	{
		scrollView = view;
	}

	public void StartAnimations()
	{
		GetComponent<Animator>().Play("Stationary");
	}

	/// <summary>
	/// Turns the wheels by the carousel's speed the way CartBase turns them by the cart's.
	/// </summary>
	public void RotateWheels(float speed)
	{
		for(int i = 0; i < wheels.Length; i++)
		{
			wheels[i].Rotate(0f, 0f, -speed * connectedDwarf.rotateSpeed * Time.deltaTime);
		}
	}

	void OnPress(bool isDown)
	{
		if(!isDown && countAsPress)
		{
			scrollView.SelectItemSlowly(transform);
		}
		countAsPress = isDown;
		totalDelta = Vector2.zero;
	}

	void OnDrag(Vector2 delta)
	{
		totalDelta += delta;
		if(totalDelta.magnitude > maxDelta * Screen.height)
		{
			if(countAsPress)
			{
				scrollView.OnDragStart();
			}
			countAsPress = false;
		}
	}

	void OnDragEnd()
	{
		scrollView.OnDragEnd();
	}
}
