// Part of the stand-in for the Unity engine (not on these machines): the player's frame loop, driven by
// the example and the tests. It keeps the world (objects, scripts, scenes, resources) and runs a frame as
// the player does: input, Start, fixed steps (FixedUpdate, 2D triggers, WaitForFixedUpdate), Update,
// coroutines and invokes, LateUpdate, OnGUI, WaitForEndOfFrame, end-of-frame destruction, scene loads.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 1f / 60f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static List<GameObject> deferred;
		static string persistentDataPath;

		public static string PersistentDataPath
		{
			get
			{
				if (persistentDataPath == null)
				{
					persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MineCarts");
				}
				return persistentDataPath;
			}
			set
			{
				persistentDataPath = value;
				PlayerPrefs.Unload();
			}
		}

		public static bool QuitRequested { get; internal set; }

		// Destroys every object (OnDisable/OnDestroy run) and forgets scenes, resources, time and input;
		// the random numbers start again from seed 0.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.transform.parentField == null)
				{
					DestroyNow(go);
				}
			}
			// What an OnDestroy made meanwhile goes too, so no singleton outlives the reset.
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			behaviours.Clear();
			pendingDestroy.Clear();
			pendingStart.Clear();
			scenes.Clear();
			resources.Clear();
			loads.Clear();
			deferred = null;
			Coroutines.Clear();
			Physics2D.Clear();
			Rigidbody.bodies.Clear();
			Time.Reset();
			Random.InitState(0);
			Input.Reset();
			PlayerPrefs.Unload();
			QuitRequested = false;
		}

		public static void RegisterScene(int buildIndex, string name, Action build)
		{
			scenes[buildIndex] = new KeyValuePair<string, Action>(name, build);
		}

		// As Application.LoadLevel: the scene replaces the current one at the end of the frame.
		public static void LoadScene(int buildIndex)
		{
			QueueLoad(buildIndex, null, false, false);
		}

		// A prefab built in code: it leaves the scene (no messages, not found, kept across loads) and its
		// root counts as active, so Instantiate gives active copies. Build it inactive, then call this.
		public static GameObject MakePrefab(GameObject root)
		{
			foreach (Transform t in root.transform.Subtree())
			{
				t.gameObject.isPrefab = true;
				objects.Remove(t.gameObject);
			}
			root.activeSelfField = true;
			return root;
		}

		public static void RegisterResource(string path, Object asset)
		{
			if (asset is GameObject)
			{
				MakePrefab((GameObject)asset);
			}
			resources[path] = asset;
		}

		public static void SetKey(KeyCode key, bool held)
		{
			Input.SetKey(key, held);
		}

		public static void SetMouse(int button, bool held, Vector3 position)
		{
			Input.SetMouse(button, held, position);
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		public static void Step()
		{
			RunLoads(true);
			Time.BeginFrame(FrameTime);
			Input.Latch();
			RunStarts();
			while (Time.timeScale > 0 && Time.fixedTimeExact + Time.fixedDeltaTime <= Time.timeExact + 1e-7)
			{
				Time.BeginFixed();
				CallAll(Messages.FixedUpdate);
				Rigidbody.Simulate();
				Physics2D.Simulate();
				Coroutines.Run(Coroutines.Phase.Fixed);
				Time.inFixed = false;
			}
			RunStarts();
			CallAll(Messages.Update);
			Coroutines.Run(Coroutines.Phase.Update);
			Coroutines.RunInvokes();
			CallAll(Messages.LateUpdate);
			CallAll(Messages.OnGUI);
			Coroutines.Run(Coroutines.Phase.EndOfFrame);
			DestroyPending();
			RunLoads(false);
			objects.RemoveAll(go => go.destroyed);
			behaviours.RemoveAll(mb => mb.destroyed);
		}

		static void CallAll(int message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started && mb.enabledField && !mb.destroyed && mb.table.known[message] != null && mb.gameObjectField.activeInHierarchy)
				{
					Messages.Call(mb, message);
				}
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in pendingStart.ToArray())
			{
				if (!mb.destroyed && mb.enabledField && mb.gameObjectField.activeInHierarchy)
				{
					pendingStart.Remove(mb);
					mb.started = true;
					Messages.Call(mb, Messages.Start);
				}
			}
			pendingStart.RemoveAll(mb => mb.destroyed);
		}

		static void DestroyPending()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch)
				{
					DestroyNow(o);
				}
			}
		}

		internal static AsyncOperation QueueLoad(int buildIndex, string name, bool additive, bool async)
		{
			AsyncOperation op = new AsyncOperation();
			op.async = async;
			op.buildIndex = buildIndex;
			op.sceneName = name;
			op.additive = additive;
			loads.Add(op);
			return op;
		}

		// Plain loads build at the end of the frame they were asked in; those asked between frames (by the
		// example or a test) build at the start of the next, before any script runs (plainOnly). Async
		// loads rise to 0.9 over three frames, wait for allowSceneActivation, then build, one after
		// another in the order asked.
		static void RunLoads(bool plainOnly)
		{
			bool blocked = false;
			foreach (AsyncOperation op in loads.ToArray())
			{
				if (op.async)
				{
					if (plainOnly)
					{
						continue;
					}
					if (blocked || op.progress < 0.9f || !op.allowSceneActivation)
					{
						op.progress = blocked ? op.progress : Mathf.Min(0.9f, op.progress + 0.3f);
						blocked = true;
						continue;
					}
				}
				loads.Remove(op);
				BuildScene(op);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		static void BuildScene(AsyncOperation op)
		{
			int index = op.buildIndex;
			if (op.sceneName != null)
			{
				index = -1;
				foreach (KeyValuePair<int, KeyValuePair<string, Action>> s in scenes)
				{
					if (s.Value.Key == op.sceneName)
					{
						index = s.Key;
					}
				}
			}
			if (!scenes.ContainsKey(index))
			{
				Debug.LogError("Level '" + (op.sceneName ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!op.additive)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (!go.destroyed && go.transform.parentField == null && !go.keepOnLoad)
					{
						DestroyNow(go);
					}
				}
			}
			Build(scenes[index].Value);
		}

		// Runs a builder with Awake/OnEnable held back until everything it made exists.
		internal static void Build(Action build)
		{
			if (deferred != null)
			{
				build();
				return;
			}
			List<GameObject> made = deferred = new List<GameObject>();
			try
			{
				build();
			}
			finally
			{
				deferred = null;
			}
			foreach (GameObject go in made)
			{
				if (!go.destroyed && go.activeInHierarchy)
				{
					foreach (Component c in go.components.ToArray())
					{
						Awaken(c);
					}
				}
			}
		}

		// Made by the builder running now: it wakes when the builder is done.
		internal static bool Held(GameObject go)
		{
			return deferred != null && deferred.Contains(go);
		}

		internal static void AddObject(GameObject go)
		{
			objects.Add(go);
			if (deferred != null)
			{
				deferred.Add(go);
			}
		}

		internal static void AddComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.table = Messages.TableOf(mb.GetType());
				behaviours.Add(mb);
			}
			else if (c is Collider2D)
			{
				Physics2D.colliders.Add((Collider2D)c);
			}
			else if (c is Rigidbody)
			{
				Rigidbody.bodies.Add((Rigidbody)c);
			}
		}

		// Awake, then OnEnable when enabled; Start comes before the script's first update.
		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken || mb.destroyed)
			{
				return;
			}
			mb.awoken = true;
			pendingStart.Add(mb);
			Messages.Call(mb, Messages.Awake);
			if (mb.enabledField && !mb.destroyed && mb.gameObjectField.activeInHierarchy)
			{
				Messages.Call(mb, Messages.OnEnable);
			}
		}

		// Applies a change of activeSelf or parent, then tells the scripts whose object became active or
		// inactive in the hierarchy; deactivation stops the object's coroutines.
		internal static void ChangeActivity(GameObject root, Action change)
		{
			List<Transform> subtree = root.transform.Subtree();
			bool[] before = subtree.ConvertAll(t => t.gameObject.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < subtree.Count; i++)
			{
				GameObject go = subtree[i].gameObject;
				bool now = go.activeInHierarchy;
				if (now == before[i] || go.destroyed || (now && Held(go)))
				{
					continue;
				}
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed || go.activeInHierarchy != now)
					{
						continue;
					}
					if (now && !mb.awoken)
					{
						Awaken(mb);
					}
					else if (mb.awoken && mb.enabledField)
					{
						Messages.Call(mb, now ? Messages.OnEnable : Messages.OnDisable);
					}
				}
				if (!now)
				{
					Coroutines.StopAll(go);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				List<Transform> subtree = go.transform.Subtree();
				foreach (Transform t in subtree)
				{
					if (t.gameObject.activeInHierarchy)
					{
						foreach (Component c in t.gameObject.components.ToArray())
						{
							MonoBehaviour mb = c as MonoBehaviour;
							if (mb != null && mb.awoken && mb.enabledField && !mb.destroyed)
							{
								Messages.Call(mb, Messages.OnDisable);
							}
						}
					}
				}
				foreach (Transform t in subtree)
				{
					foreach (Component c in t.gameObject.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.awoken && !mb.destroyed)
						{
							Messages.Call(mb, Messages.OnDestroy);
						}
					}
				}
				if (go.transform.parentField != null)
				{
					go.transform.parentField.children.Remove(go.transform);
				}
				foreach (Transform t in subtree)
				{
					Coroutines.StopAll(t.gameObject);
					t.gameObject.destroyed = true;
					foreach (Component c in t.gameObject.components)
					{
						c.destroyed = true;
					}
				}
			}
			else if (component != null && !(component is Transform))
			{
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null && mb.awoken)
				{
					if (mb.enabledField && mb.gameObjectField.activeInHierarchy)
					{
						Messages.Call(mb, Messages.OnDisable);
					}
					Messages.Call(mb, Messages.OnDestroy);
				}
				if (mb != null)
				{
					Coroutines.Stop(mb, c => true);
				}
				component.gameObjectField.components.Remove(component);
				component.destroyed = true;
			}
			else if (component == null)
			{
				obj.destroyed = true;
			}
		}
	}
}
