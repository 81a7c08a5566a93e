using System.Collections.Generic;

public static class AccessRandomItemInList
{
	/// <summary>
	/// A random element of a list or array; an empty one throws, as indexing it would.
	/// </summary>
	public static T RandomItem<T>(this IList<T> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)];
	}
}
