/*
 * Returns parent, or else the first transform in GetComponentsInChildren order whose name matches,
 * or null.
 */
using UnityEngine;

internal class FindChildRecursive
{
    public static Transform FindTransform(Transform parent, string name)
    {
        if (parent.name == name) return parent;

        Transform[] children = parent.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            if ((child.name == name)) return child;
        }

        return null;
    }
}
