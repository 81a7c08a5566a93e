/*
 * Lets a sprite drop its atlas while disabled and reload it by name from Resources when enabled.
 * Awake records the atlas name. Enabling loads the prefab of that name and assigns its UIAtlas
 * through a coroutine hosted on AssetManager, and disabling clears the atlas again.
 */
using UnityEngine;
using System.Collections;

public class DynamicallyLoadedUISprite : MonoBehaviour {
	private string atlasName;
	private UISprite sprite;
	
	void Awake () {
		sprite = GetComponent<UISprite>();
		// The atlas must still be assigned when Awake runs, because its name becomes the Resources
		// path used later.
		atlasName = sprite.atlas.name;
	}
	
	void OnEnable () {
		if(AssetManager.instance){
			Appear();
		}
	}

	public Coroutine Appear(){
		// The coroutine runs on AssetManager's instance, so deactivating this object does not stop
		// it.
		return AssetManager.instance.StartCoroutine(AppearRoutine());
	}
	
	IEnumerator AppearRoutine () {
		if(!sprite){
			sprite = GetComponent<UISprite>();
		}
		if(!sprite){
			yield break;
		}
		GameObject go =(GameObject)Resources.Load(atlasName);
		if(go){
			sprite.atlas = go.GetComponent<UIAtlas>();
		}
		yield return null;
	}

	void OnDisable(){
		Disappear();
	}

	public void Disappear(){
		if(!sprite){
			sprite = GetComponent<UISprite>();
		}
		if(!sprite){
			return;
		}
		sprite.atlas = null;
	}
}
