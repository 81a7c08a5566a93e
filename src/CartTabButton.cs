/*
 * Switches the store between cart scroll views when this tab is pressed. The static currentScroll
 * is shared by every tab, so pressing the tab already shown does nothing. Otherwise a coroutine
 * freezes the GUI and tweens the current tab out. It then hides the old scroll, shows and recolors
 * the new one, tweens back in and unfreezes.
 */
using UnityEngine;
using System.Collections;

public class CartTabButton : MonoBehaviour {
	private GUIManager guiManager;
	public CartIAPSelector cartScroll;
	public static CartIAPSelector currentScroll;
	public float inTime = 0.2f;
	public float outTime = 0.2f;
	private bool works = true;

	private void Start(){
		guiManager = GUIManager.instance;
	}
	
	void OnEnable(){
		SpriteRenderer rend = GetComponentInChildren<SpriteRenderer>(); 
		if(CartManager.instance != null){
			if(rend){
				rend.color = Color.white;
			}
			works = true;
		}
	}

	void OnPress(bool isDown){
		if(!isDown){return;}
		if(!works){return;}

		FlurryHandler.TrackNavigationEvent(name,guiManager.CurrentPanel+"-"+cartScroll.name);
		//It's already current
		if(currentScroll == cartScroll){
			return;
		}
		StartCoroutine(SwitchDwarf());
	}

	IEnumerator SwitchDwarf(){
		guiManager.Freeze(true);
		guiManager.Tween(guiManager.CurrentTab,false,outTime);
		transform.parent.parent.GetComponent<TweenPosition>().Play(true);
		yield return new WaitForSeconds(outTime);
		// currentScroll is null until the first switch, so there is nothing to hide then.
		if(currentScroll != null){
			currentScroll.Hide();
		}
		currentScroll = cartScroll;
		currentScroll.Show();
		currentScroll.SetBackgroundColor();
		guiManager.Tween(guiManager.CurrentTab,true,inTime);
		yield return new WaitForSeconds(inTime);
		guiManager.Freeze(false);
	}
}
