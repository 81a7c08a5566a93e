using System;
using System.IO;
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

	public static object Get(this object target, string field)
	{
		return Make.Field(target.GetType(), field).GetValue(target);
	}
}
