/*
 * Acts like UIButtonScale except that OnHover has an empty body, so hovering never scales; the
 * other overrides just call the base.
 */
using UnityEngine;

public class UIButtonScaleWithoutHover : UIButtonScale
{

	#region Methods

	protected override void Start ()
	{
		base.Start();
	}

	protected override void OnEnable ()
	{
		base.OnEnable();
	}

	protected override void OnDisable ()
	{
		base.OnDisable();
	}

	protected override void OnHover (bool isOver)
	{
		// Don't use the hover function
	}

	protected override void OnPress (bool isPressed)
	{
		base.OnPress (isPressed);
	}

	protected override void OnSelect (bool isSelected)
	{
		base.OnSelect (isSelected);
	}

	#endregion
}
