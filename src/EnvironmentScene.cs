/*
 * Holds the art pieces of one environment scene in pools keyed by name. Awake turns each direct
 * child except background and transition into a one-item SimplePool and registers the scene with
 * the asset manager. PushSprite takes a piece from its pool, cloning the oldest used piece when
 * none is free, and FreeSprite returns a piece by its name. Destroy frees every piece, reparents
 * the free ones under the scene, drops the dictionary and destroys the scene object.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnvironmentScene : MonoBehaviour
{
	
	/// <summary>
	/// The pool keeps a free list and a used list: Get moves the first free item to used, and Free
	/// moves an item back.
	/// </summary>
	public class SimplePool
	{
		private List<Transform> used;
		private List<Transform> free;
		
		public string name;
		public string env;
		
		public SimplePool(Transform[] instances, string Name, string Env)
		{
			free = new List<Transform>();
			used = new List<Transform>();  
			
			name = Name;
			env = Env;
			
			for(int i = 0; i < instances.Length; i++)
			{
				free.Add(instances[i]);
			}
		}
		
		public Transform Get()
		{
			// With no free piece, the pool grows by cloning the oldest used piece and skips
			// destroyed ones, returning null only when no used piece is left.
			if(free.Count == 0)
			{
				if(used.Count == 0)
				{
					Debug.LogError("Pool of "+name+"in environment "+env+" is empty. :/");
					return null;
				}
				
				while(used[0] == null)
				{
					used.RemoveAt(0);
					Debug.LogError("Sprite of type "+ name + " has been deleted in scene "+env+"! WHY?");
					
					if(used.Count == 0)
					{
						Debug.LogError("Pool of "+name+"in environment "+env+" is empty. :/");
						return null;
					}
				}
				
				free.Add ( ((GameObject)GameObject.Instantiate(used[0].gameObject)).transform);
				// The clone takes the pool's name instead of Unity's "(Clone)" suffix, so
				// FreeSprite's lookup by name finds this pool.
				free[0].name = name;
			}
			
			Transform t = free[0];
			free.RemoveAt(0);
			used.Add(t);
			return t;
		}
		
		public void Free(Transform current)
		{
			used.Remove(current);
			// Freed pieces are appended, so Get reuses them in the order they were freed.
			free.Add(current);
		}
		
		public void FreeAll()
		{
			free.AddRange(used);
			used.Clear();
		}
		
		public void ParentAll(Transform parent)
		{
			foreach(Transform t in free)
			{
				// On a destroyed piece it logs and stops, so the pieces after it keep their
				// current parent.
				if(t == null)
				{
					Debug.LogError("Sprite of type "+ name + " has been deleted in scene "+env+"! WHY?");
					return;
				}
				
				t.parent = parent;
			}
		}
		
	}
	
	public Dictionary<string, SimplePool> spriteDict;
	
	public float transitionPrio;
	
	public Material splineMaterial;
	
	public Transform transition;
	public Transform background;

	public bool isMenu;

	private bool visible;
	public bool Visible
	{
		get
		{
			return visible;
		}
		set
		{
			visible = value;
		}
	}
	
	
	void Awake()
	{
		spriteDict = new Dictionary<string, EnvironmentScene.SimplePool>();
		
		for(int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			
			if(t != background && t != transition) //background has already been instantiated.
			{
				// With duplicate names only the first child is pooled, and PushSprite never hands
				// out the others.
				if(spriteDict.ContainsKey(t.name))
				{
					Debug.LogWarning("There are two objects in "+name+" with the same name: "+t.name+". Only one will be instantiated.", this);
				}
				else
				{
					spriteDict.Add(t.name, new EnvironmentScene.SimplePool(new Transform[]{t}, t.name, name));
				}
			}
        }

		AssetManager.instance.RegisterSceneObjects(this);
	}
	
	public Transform PushSprite(string n, bool warnIfMissing = false)
	{
		// Unknown names return null, and the warning is logged only when asked for.
		if(spriteDict.ContainsKey(n))
		{
			return spriteDict[n].Get();
		}
		else
		{
			if(warnIfMissing)
			{
				Debug.LogWarning("Couldn't find art piece " + n + " in scene "+name);
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Does nothing once Destroy has cleared the pools; pieces are matched by name.
	/// </summary>
	public void FreeSprite(Transform sprite)
	{
		//Have to do this because Mobile apparently doesn't like it.
		if(spriteDict == null)
		{
			return;
		}
		if(spriteDict.ContainsKey(sprite.name))
		{
            spriteDict[sprite.name].Free(sprite);
		}
	}
	
	public void Destroy()
	{
		foreach(SimplePool p in spriteDict.Values)
		{
			// Freeing before reparenting means pieces that were handed out are also pulled back
			// under this object.
			p.FreeAll();
			p.ParentAll(transform);
		}
		
		if(transition)
		{
			// The transition is also pulled back under the scene so that it is destroyed with it.
			transition.parent = transform;
		}
		
		spriteDict = null;
		
		GameObject.Destroy(gameObject);
	}
}
