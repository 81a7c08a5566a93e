/*
 * Turns taps that fall through the UI into static press and release events for the left or right
 * side, split at the horizontal middle of the screen. It also forwards a special button's press
 * and release as events. Awake makes this object the fall-through target and the shared instance,
 * and presses are dropped while the game is paused.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {
	#region delegates
	public delegate void InputEvent();
	
	public static event InputEvent onRightSidePress;
	public static event InputEvent onRightSideRelease;
	
	public static event InputEvent onLeftSidePress;
	public static event InputEvent onLeftSideRelease;
	
	public static event InputEvent onSpecialButtonPress;
	public static event InputEvent onSpecialButtonRelease;
	#endregion

	public static InputManager instance;
	#region Monobehaviour Functions
	void Awake(){
		instance = this;
		
		UICamera.fallThrough = gameObject;
	}
	
	void OnPress(bool isDown){
		if(PauseButton.paused){
			return;
		}

		if(isDown){
			// Viewport x runs from 0 to 1, so a touch at 700 on a 1280-wide screen gives about
			// 0.55 and counts as the right side. Exactly 0.5 counts as left.
			if(UICamera.currentCamera.ScreenToViewportPoint((Vector3)UICamera.lastTouchPosition).x>0.5f){
				// The null check skips events that have no subscribers.
				if(onRightSidePress != null){
					onRightSidePress();
				}
			}else{
				if(onLeftSidePress != null){
					onLeftSidePress();
				}
			}
		}else{
			// The release side comes from the last touch position, so a finger that slides across
			// the middle releases on the other side from where it pressed.
			if(UICamera.currentCamera.ScreenToViewportPoint((Vector3)UICamera.lastTouchPosition).x>0.5f){
				if(onRightSideRelease != null){
					onRightSideRelease();
				}
			}else{
				if(onLeftSideRelease != null){
					onLeftSideRelease();
				}
			}
		}
	}
	#endregion
	
	public void SpecialButtonPress(){
		if(onSpecialButtonPress != null){
			onSpecialButtonPress();
		}
	}
	
	public void SpecialButtonRelease(){
		if(onSpecialButtonRelease != null){
			onSpecialButtonRelease();
		}
	}
}
