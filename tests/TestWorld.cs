using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// A fresh engine world for each test, and a serialized field read back (the example's Make.Set sets
// them before the object wakes up).
static class TestWorld
{
	public static void Reset()
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	}

	// An inactive object (as in a scene file before it loads); activate it once its fields are set.
	public static GameObject Inactive(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.parent = parent;
		return go;
	}

	static FieldInfo Field(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				return f;
			}
		}
		throw new MissingFieldException(type.Name, name);
	}

	public static object Get(this object target, string field)
	{
		return Field(target.GetType(), field).GetValue(target);
	}
}
