// Stand-in for NGUI's UIToggle (the NGUI UI library is not on these machines): a checkbox. A click
// flips it; each change of value runs the callbacks the scene wires to onChange, with
// UIToggle.current pointing at the toggle while they run.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	public event System.Action onChange;

	[SerializeField] bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value)
			{
				return;
			}
			mValue = value;
			UIToggle previous = current;
			current = this;
			if (onChange != null)
			{
				onChange();
			}
			current = previous;
		}
	}

	void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}
}
