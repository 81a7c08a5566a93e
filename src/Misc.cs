using UnityEngine;

public static class Misc
{
	/// <summary>
	/// Puts the object and every descendant, active or not, on the given layer.
	/// </summary>
	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach(Transform child in go.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}
}
