/*
 * On both press and release, slides the linked ScrollView to the destination index. Each frame, it
 * plays its parent's scale tween forward while that index is selected and backward otherwise.
 */
using UnityEngine;

public class StoreShortcut : MonoBehaviour
{
	public int destinationIndex;
	
	public ScrollView scroll;
	
	GUIManager guiManager;
	TweenScale tween;
	
	void Start()
	{
		guiManager = GUIManager.instance;
		tween = transform.parent.GetComponent<TweenScale>();
	}
	
	void OnPress(bool isDown)
	{
		scroll.SelectItemSlowly(destinationIndex);
	}
	
	void Update()
	{
		tween.Play(scroll.GetSelectedIndex() == destinationIndex);
	}
}
