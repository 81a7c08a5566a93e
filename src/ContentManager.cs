/*
 * Static wrappers over Resources and additive scene loading, plus a lazily created singleton that
 * runs streaming coroutines. LoadBackgroundPrefab stores the sender in a static field and starts
 * StreamBackground. StreamBackground copies the sender before its first yield and can load each
 * texture path spread over streamTime. It then sends DoneLoading with the loaded prefab to that
 * sender.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;


public class ContentManager : MonoBehaviour
{
    private static ContentManager instance;
	/// <summary>
	/// The sender of the latest call; each stream keeps its own.
	/// </summary>
	private static UnityEngine.Object singletonStreamed;
	
	private static GameObject sender;

    public static ContentManager Instance 
	{
        get 
		{
            if (instance == null) 
			{
                instance = new GameObject("ContentManager").AddComponent<ContentManager>();
            }
            return instance;
        }
    }

    public static UnityEngine.Object Load(string path)
    {
        return Resources.Load(path);
    }
	
	public static void LoadBackgroundPrefab(string path, string[] texturePaths, GameObject Sender, float streamTime = 0)
	{
		sender = Sender;
		Instance.StartCoroutine(Instance.StreamBackground(path, texturePaths, streamTime));
	}
    
    public static void LoadScene(string name)
    {
        Application.LoadLevelAdditiveAsync(name);
    }
	
	IEnumerator StreamBackground(string path, string[] texturePaths, float streamTime = 0)
	{
		// The copy is needed because sender is static and a later call would overwrite it; the
		// coroutine runs up to its first yield inside StartCoroutine, so the copy is made before
		// LoadBackgroundPrefab returns.
		GameObject target = sender;
		if(streamTime > 0)
		{
			foreach(string s in texturePaths)
			{
				Resources.Load(s);
				// The wait is spread evenly, so streamTime 2 with 4 textures waits 0.5 s after
				// each one.
				yield return new WaitForSeconds(streamTime/texturePaths.Length);
			}
		}
		
		target.SendMessage("DoneLoading", Resources.Load(path));
		sender = null;
	}
	
	public static void Unload()
	{
		Resources.UnloadUnusedAssets();
	}
}
