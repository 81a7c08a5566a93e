using UnityEngine;

/// <summary>
/// Inherits MonoBehaviour. Attatched to GameObject.
/// </summary>
[AddComponentMenu("Cytevia/Change Parent")]
public class ChangeParent : MonoBehaviour
{
    public enum Method
    {
        Local,
        World,
        DontChange
    }

    /// <summary>
    /// The parent node.
    /// </summary>
    public Transform parent;

    /// <summary>
    /// The change position.
    /// </summary>
    public Method changePosition = Method.Local;

    /// <summary>
    /// The change rotation.
    /// </summary>
    public Method changeRotation = Method.Local;

    /// <summary>
    /// The change scale.
    /// </summary>
    public Method changeScale = Method.Local;

    /// <summary>
    /// The local position.
    /// </summary>
    public Vector3 localPosition = Vector3.zero;

    /// <summary>
    /// The local rotation.
    /// </summary>
    public Vector3 localRotation = Vector3.zero;

    /// <summary>
    /// The scale.
    /// </summary>
    public Vector3 localScale = Vector3.one;

    /// <summary>
    /// Runs in Awake, so the object is reparented before other scripts' Start sees it.
    /// </summary>
    void Awake()
    {
        Transform t = transform;

        if(parent)
        {
            t.parent = parent;

            switch (changePosition)
            {
                case Method.Local: t.localPosition = localPosition; break;
                // World places the object at this value in world space even though the field is
                // named localPosition.
                case Method.World: t.position = localPosition; break;
            }

            switch (changeRotation)
            {
                case Method.Local: t.localRotation = Quaternion.Euler(localRotation); break;
                case Method.World: t.rotation = Quaternion.Euler(localRotation); break;
            }

            switch (changeScale)
            {
                case Method.Local: t.localScale = localScale; break;
                // World divides by the parent's lossy scale so the resulting world scale equals
                // localScale; e.g. 2 under a parent of 4 gives 0.5. A zero parent axis divides by
                // zero.
                case Method.World: 
                    Vector3 ls = parent.lossyScale;
                    t.localScale = new Vector3 (localScale.x / ls.x, localScale.y / ls.y, localScale.z / ls.z); break;
            }
        }
        else
        {
            Debug.LogWarning("ChangeParent["+name+"] missing parent node, will do nothing (remove this script if this is intentional)");
        }
    }
}
