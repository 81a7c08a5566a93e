// Part of the stand-in for the Unity engine (not on these machines): Instantiate. The copy of a game
// object has the same children and components; each script is a new instance (its field initializers
// run) given copies of the original's serialized fields, engine parts copy their state, references
// into the copied tree point at the copies. Awake/OnEnable run once the whole copy exists.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject root = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			Host.Build(() =>
			{
				Transform copy = CopyTree(root.transform, map, sources);
				copy.localPosition = position ?? root.transform.position;
				copy.localRotation = position.HasValue ? rotation : root.transform.rotation;
				copy.gameObject.name = root.name + "(Clone)";
				foreach (Component source in sources)
				{
					CopyState(source, (Component)map[source], map);
				}
			});
			return map[original];
		}

		static Transform CopyTree(Transform source, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject s = source.gameObject;
			GameObject g = new GameObject(s.name);
			g.tag = s.tag;
			g.layer = s.layer;
			g.activeSelfField = s.activeSelfField;
			g.transform.localPosition = source.localPosition;
			g.transform.localRotation = source.localRotation;
			g.transform.localScale = source.localScale;
			map[s] = g;
			map[source] = g.transform;
			foreach (Component c in s.components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObjectField = g;
				g.components.Add(n);
				Host.AddComponent(n);
				map[c] = n;
				sources.Add(c);
			}
			foreach (Transform child in source.children)
			{
				Transform t = CopyTree(child, map, sources);
				t.parentField = g.transform;
				g.transform.children.Add(t);
			}
			return g.transform;
		}

		static void CopyState(Component source, Component copy, Dictionary<Object, Object> map)
		{
			if (source is Behaviour)
			{
				((Behaviour)copy).enabledField = ((Behaviour)source).enabledField;
			}
			if (source is MonoBehaviour)
			{
				foreach (FieldInfo f in Serializer.Fields(source.GetType()))
				{
					f.SetValue(copy, Serializer.Copy(f.GetValue(source), map));
				}
				return;
			}
			for (Type t = source.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsInitOnly)
					{
						f.SetValue(copy, Serializer.Copy(f.GetValue(source), map));
					}
				}
			}
		}
	}
}
