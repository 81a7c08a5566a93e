// Stand-in for NGUI's UITweener (the NGUI UI library is not on these machines): base of the tweens.
// While enabled, a tween waits `delay` seconds after it was played, then moves tweenFactor towards
// 1 (forward) or 0 (reverse) over `duration` seconds of real (unscaled) time, applies it through
// Sample, and disables itself at the end. Like any component, it plays forward once enabled.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay;
	public float duration = 1f;
	public float tweenFactor;

	int direction = 1;
	float startTime;

	/// <summary>
	/// Applies the tween's value at factor 0 (from) to 1 (to).
	/// </summary>
	protected abstract void Sample(float factor);

	void Update()
	{
		float dt = Mathf.Min(RealTime.deltaTime, RealTime.time - startTime);
		if (dt >= 0f)
		{
			Advance(dt);
		}
	}

	void Advance(float dt)
	{
		tweenFactor = Mathf.Clamp01(tweenFactor + direction * (duration > 0f ? dt / duration : 1f));
		Sample(tweenFactor);
		if (tweenFactor == (direction > 0 ? 1f : 0f))
		{
			enabled = false;
		}
	}

	/// <summary>
	/// Plays towards `to` (forward) or back towards `from`, from where the tween stands. With no
	/// duration and no delay it lands on the end at once.
	/// </summary>
	public void Play(bool forward)
	{
		direction = forward ? 1 : -1;
		startTime = RealTime.time + delay;
		enabled = true;
		if (duration <= 0f && delay <= 0f)
		{
			Advance(0f);
		}
	}

	public void Play()
	{
		Play(true);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}
}
