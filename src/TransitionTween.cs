/*
 * Plays every UITweener cached from this object in Awake forward or backward; a non-negative time
 * first overrides each duration.
 */
using UnityEngine;

public class TransitionTween : MonoBehaviour {

	UITweener[]		tweens;
		
	#region Methods
	
	private void Awake ()
	{
		tweens = GetComponents<UITweener>();
	}
	
	public void Tween (bool forward, float time = -1)
	{
		foreach(UITweener tween in tweens)
		{
			if(time >= 0)
				tween.duration = time;
			tween.Play(forward);
		}
	}
	
	#endregion
}
