// Stand-in for NGUI's UIButtonScale (the NGUI UI library is not on these machines): while the button
// is pressed its tweenTarget (itself unless set) grows to `pressed` times its resting scale, and
// while hovered or selected to `hover` times, each change tweened over `duration` seconds.
// Its messages are protected virtual so that project subclasses can override them.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;

	Vector3 restScale;
	bool mStarted;

	protected virtual void Start()
	{
		if (!mStarted)
		{
			mStarted = true;
			if (tweenTarget == null)
			{
				tweenTarget = transform;
			}
			restScale = tweenTarget.localScale;
		}
	}

	protected virtual void OnEnable()
	{
	}

	/// <summary>
	/// A button hidden while pressed or hovered comes back at its resting scale.
	/// </summary>
	protected virtual void OnDisable()
	{
		if (mStarted && tweenTarget)
		{
			TweenScale tween = tweenTarget.GetComponent<TweenScale>();
			if (tween)
			{
				tween.enabled = false;
			}
			tweenTarget.localScale = restScale;
		}
	}

	protected virtual void OnHover(bool isOver)
	{
		if (enabled)
		{
			Start();
			ScaleTo(isOver ? Vector3.Scale(restScale, hover) : restScale);
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (enabled)
		{
			Start();
			ScaleTo(isPressed ? Vector3.Scale(restScale, pressed) : restScale);
		}
	}

	protected virtual void OnSelect(bool isSelected)
	{
		OnHover(isSelected);
	}

	void ScaleTo(Vector3 scale)
	{
		TweenScale tween = tweenTarget.GetComponent<TweenScale>();
		if (!tween)
		{
			tween = tweenTarget.gameObject.AddComponent<TweenScale>();
		}
		tween.from = tweenTarget.localScale;
		tween.to = scale;
		tween.duration = duration;
		tween.tweenFactor = 0f;
		tween.Play(true);
	}
}
