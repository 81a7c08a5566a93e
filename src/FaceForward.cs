/*
 * Turns the object every frame so that its chosen local axis points along direction. This happens
 * in Update, or in LateUpdate after animation when UpdateLate is set.
 */
using UnityEngine;

/// <summary>
/// Inherits MonoBehaviour. Attatched to GameObject. Spins the GameObject to face the given direction.
/// </summary>
public class FaceForward : MonoBehaviour
{
    [SerializeField] bool updateAfterAnimations = false;
    
    public enum Dimension
    {
        x,
        y,
        z
    }
    [SerializeField] Dimension dimension = Dimension.z;
    [SerializeField] Vector3 direction = Vector3.forward;
    
    public Vector3 Direction
    {
        get
        {
            return direction;
        }
        set
        {
            // Values are stored normalized, and Start also normalizes the inspector value, so the
            // setter keeps direction at unit length.
            direction = value.normalized;
        }
    }

    public bool UpdateLate
    {
        get
        {
            return updateAfterAnimations;
        }
        set
        {
            updateAfterAnimations = value;
        }
    }

    /// <summary>
    /// The loaded.
    /// </summary>
    void Start()
    {   
        direction.Normalize();
    }

    /// <summary>
    /// The Update().
    /// </summary>
    void Update()
    {
        if (!UpdateLate)
        {
            DoUpdate();
        }
    }

    void LateUpdate()
    {
        if (UpdateLate)
        {
            DoUpdate();
        }
    }

    void DoUpdate()
    {
        switch (dimension)
        {
            // Setting right, up or forward rotates the whole transform so that this one axis
            // points along direction.
            case Dimension.x: transform.right = direction; break;
            case Dimension.y: transform.up = direction; break;
            case Dimension.z: transform.forward = direction; break;
        };
    }
}
