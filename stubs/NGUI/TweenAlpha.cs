// Stand-in for NGUI's TweenAlpha (the NGUI UI library is not on these machines): fades the alpha of
// the UIWidget on its object, or else of its UIPanel, from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void Sample(float factor)
	{
		float a = Mathf.Lerp(from, to, factor);
		UIWidget widget = GetComponent<UIWidget>();
		if (widget)
		{
			widget.alpha = a;
		}
		else
		{
			GetComponent<UIPanel>().alpha = a;
		}
	}
}
