using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Loads the environment scenes (sceneNames, by ModuleManager's environment index) and the menu art
/// scene additively and keeps their EnvironmentScenes: the menu art, the current environment, the
/// pre-loaded one that comes next and the old one a switch leaves behind until it is unloaded.
/// </summary>
public class AssetManager : MonoBehaviour
{
	public static AssetManager instance;

	public string[] sceneNames;
	public string menuSceneName;

	EnvironmentScene currentEnvironment;
	EnvironmentScene preLoadedEnvironment;
	EnvironmentScene oldEnvironment;
	EnvironmentScene menuEnvironment;
	bool loading;

	public EnvironmentScene CurrentEnvironment
	{
		get { return currentEnvironment; }
	}

	public EnvironmentScene PreLoadedEnvironment
	{
		get { return preLoadedEnvironment; }
	}

	public EnvironmentScene MenuEnvironment
	{
		get { return menuEnvironment; }
	}

	public bool Loading
	{
		get { return loading; }
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// Loaded at once, so the art is there when the menu first shows.
		LoadMenuArt(true);
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Called from each loaded scene's EnvironmentScene.Awake; an environment is shown from then on.
	/// </summary>
	public void RegisterSceneObjects(EnvironmentScene scene)
	{
		scene.Visible = true;
		if(scene.isMenu)
		{
			menuEnvironment = scene;
		}
		else
		{
			preLoadedEnvironment = scene;
		}
	}

	public Coroutine LoadEnvironmentAsync(int index)
	{
		return LoadEnvironmentAsync(sceneNames[index]);
	}

	public Coroutine LoadEnvironmentAsync(string sceneName)
	{
		return StartCoroutine(LoadRoutine(sceneName, false));
	}

	/// <summary>
	/// The environment is there on the next frame.
	/// </summary>
	public void LoadEnvironment(int index)
	{
		StartCoroutine(LoadRoutine(sceneNames[index], true));
	}

	/// <summary>
	/// An immediate load is built at the end of this frame, the other over a few frames.
	/// </summary>
	IEnumerator LoadRoutine(string sceneName, bool immediate)
	{
		loading = true;
		if(immediate)
		{
			SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
			yield return null;
		}
		else
		{
			yield return Application.LoadLevelAdditiveAsync(sceneName);
		}
		loading = false;
	}

	/// <summary>
	/// The pre-loaded environment becomes the current one, with its background on the camera, and
	/// the current one becomes the old one.
	/// </summary>
	public void SwitchEnvironments()
	{
		oldEnvironment = currentEnvironment;
		currentEnvironment = preLoadedEnvironment;
		preLoadedEnvironment = null;

		CartCamera.Instance.ClearBackground();
		CartCamera.Instance.AddBackground(currentEnvironment.background);
	}

	public Coroutine UnloadCurrentEnvironment()
	{
		CartCamera.Instance.ClearBackground();
		return Unload(ref currentEnvironment);
	}

	public Coroutine UnloadPreloadedEnvironment()
	{
		return Unload(ref preLoadedEnvironment);
	}

	public Coroutine UnloadOldEnvironment()
	{
		return Unload(ref oldEnvironment);
	}

	public Coroutine LoadMenuArt(bool immediate)
	{
		return StartCoroutine(LoadMenuArtRoutine(immediate));
	}

	IEnumerator LoadMenuArtRoutine(bool immediate)
	{
		if(menuEnvironment == null)
		{
			yield return LoadRoutine(menuSceneName, immediate);
		}
		GUIManager.instance.LoadSprites();
	}

	public Coroutine UnloadMenuArt()
	{
		GUIManager.instance.UnloadSprites();
		return Unload(ref menuEnvironment);
	}

	/// <summary>
	/// Empties the slot; the returned routine ends once the scene's objects are destroyed.
	/// </summary>
	Coroutine Unload(ref EnvironmentScene scene)
	{
		if(scene != null)
		{
			scene.Destroy();
			scene = null;
		}
		return StartCoroutine(WaitOneFrame());
	}

	IEnumerator WaitOneFrame()
	{
		yield return null;
	}
}
