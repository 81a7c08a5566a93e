// Part of the stand-in for the Unity engine (not on these machines): calls script messages by name, as
// Unity does. Only the most-derived declaration of a name runs (walking up from the concrete type, the
// first declaration found wins, whatever its visibility); lookups are cached per type. An exception in
// a message is printed and does not stop the caller.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		internal const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, FixedUpdate = 4, LateUpdate = 5,
			OnDisable = 6, OnDestroy = 7, OnGUI = 8, OnTriggerEnter2D = 9, OnTriggerExit2D = 10, OnApplicationPause = 11;
		static readonly string[] names = { "Awake", "OnEnable", "Start", "Update", "FixedUpdate", "LateUpdate",
			"OnDisable", "OnDestroy", "OnGUI", "OnTriggerEnter2D", "OnTriggerExit2D", "OnApplicationPause" };
		static readonly Dictionary<Type, Table> tables = new Dictionary<Type, Table>();

		internal sealed class Table
		{
			internal readonly Type type;
			internal readonly MethodInfo[] known = new MethodInfo[names.Length];
			readonly Dictionary<string, MethodInfo[]> byName = new Dictionary<string, MethodInfo[]>();

			internal Table(Type type)
			{
				this.type = type;
				for (int i = 0; i < names.Length; i++)
				{
					MethodInfo[] found = Declared(names[i]);
					known[i] = found.Length > 0 ? found[0] : null;
				}
			}

			internal MethodInfo[] Declared(string name)
			{
				MethodInfo[] found;
				if (byName.TryGetValue(name, out found))
				{
					return found;
				}
				found = new MethodInfo[0];
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo[] declared = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), m => m.Name == name);
					if (declared.Length > 0)
					{
						found = declared;
						break;
					}
				}
				byName[name] = found;
				return found;
			}
		}

		internal static Table TableOf(Type type)
		{
			Table table;
			if (!tables.TryGetValue(type, out table))
			{
				table = new Table(type);
				tables[type] = table;
			}
			return table;
		}

		// Calls one of the engine's own messages; a returned IEnumerator runs as a coroutine.
		internal static bool Call(MonoBehaviour mb, int message, object arg = null)
		{
			MethodInfo m = mb.table.known[message];
			if (m == null)
			{
				return false;
			}
			Run(mb, m, arg);
			return true;
		}

		static object Run(MonoBehaviour mb, MethodInfo m, object arg)
		{
			object result = Invoke(mb, m, arg);
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
			{
				Coroutines.Start(mb, routine, null);
			}
			return result;
		}

		static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		static MethodInfo Pick(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo zero = null;
			foreach (MethodInfo m in mb.table.Declared(name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
				{
					return m;
				}
				if (ps.Length == 0)
				{
					zero = m;
				}
			}
			return zero;
		}

		// Calls a method by name and returns what it returned (StartCoroutine by name).
		internal static object Invoke(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Pick(mb, name, arg);
			if (m == null)
			{
				Debug.LogError("Method " + name + " not found in " + mb.GetType().Name);
				return null;
			}
			return Invoke(mb, m, arg);
		}

		// SendMessage: every script on an active object with a method of that name gets it.
		internal static bool SendToObject(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
				{
					continue;
				}
				MethodInfo m = Pick(mb, name, arg);
				if (m != null)
				{
					received = true;
					Run(mb, m, arg);
				}
			}
			return received;
		}
	}
}
