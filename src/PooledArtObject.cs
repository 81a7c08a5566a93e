/*
 * Borrows a sprite named after this object from an EnvironmentScene on Activate, parents it here
 * and resets its local transform. Deactivate frees the sprite back to the scene it came from. Menu
 * art always uses the menu environment; other art uses the preloaded environment when it is
 * visible, and the current one otherwise.
 */
using UnityEngine;

public class PooledArtObject : MonoBehaviour {
	public bool isMenuArt = false;
	Transform myArt;
	public Transform Art { get { return myArt; } }

	EnvironmentScene myScene;

	bool active = false;

	public void Activate()
	{
		// Repeated Activate calls do nothing until Deactivate clears the flag, so a second sprite
		// is never pushed.
		if(active)
		{
			return;
		}
		active = true;
		if(!isMenuArt)
		{
			EnvironmentScene curScene = AssetManager.instance.CurrentEnvironment;
			EnvironmentScene preScene = AssetManager.instance.PreLoadedEnvironment;
			if(preScene != null && preScene.Visible)
			{
				myArt = preScene.PushSprite(name, true);
				// myScene records which scene lent the sprite, so Deactivate frees it to that same
				// scene.
				myScene = preScene;
			} else {
				myArt = curScene.PushSprite(name, true);
				myScene = curScene;
			}
		} else {
			myScene = AssetManager.instance.MenuEnvironment;
			myArt = myScene.PushSprite(name, true);
		}

		if(myArt)
		{
			myArt.transform.parent = transform;
			myArt.transform.localPosition = Vector3.zero;
			myArt.transform.localRotation = Quaternion.identity;
			myArt.transform.localScale = Vector3.one;
		}
	}

	public void Deactivate(bool returnToParent = false)
	{
		active = false;
		if(myArt != null)
		{
			if(myScene != null)
			{
				myScene.FreeSprite(myArt);
				// With returnToParent the freed sprite is also moved back under its scene at local
				// zero; without it the sprite stays under this object.
				if(returnToParent)
				{
					myArt.parent = myScene.transform;
					myArt.localPosition = Vector3.zero;
				}
			}
			myArt = null;
		}
	}
}
