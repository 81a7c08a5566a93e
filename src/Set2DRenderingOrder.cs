/*
 * Puts every Renderer on this GameObject into the sorting layer named in the inspector, once, in
 * Awake.
 */
using UnityEngine;

public class Set2DRenderingOrder : MonoBehaviour
{
    [SerializeField]
    private string sortingLayerName = "Tracks";

    private void Awake()
    {
        foreach (var r in GetComponents<Renderer>())
        {
            r.sortingLayerName = sortingLayerName;
        }
    }
}
