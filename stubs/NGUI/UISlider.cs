// Stand-in for NGUI's UISlider (the NGUI UI library is not on these machines): a bar's fill, 0 to 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	float mValue;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
