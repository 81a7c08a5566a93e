/*
 * Pushes a configured offset onto the main camera's CartCamera the first time something enters the
 * trigger, only on the axes that setX and setY allow, and can reset those same axes when something
 * leaves.
 */
using UnityEngine;

/// <summary>
/// Set camera offset event script.
/// </summary>
public class TriggerSetCameraOffset : TriggerBase {
    private CartCamera cartCamera;
    [SerializeField]
    private bool resetOnExit;
	
    [SerializeField]
    private Vector2 offset;
	
	[SerializeField]
	private bool setX = true;
	[SerializeField]
	private bool setY = true;

    private void Awake() {
        cartCamera = Camera.main.GetComponent<CartCamera>();
    }

    public override bool TriggerEnter(Collider2D other) {
        if (hasTriggered) {
            return false;
        }

        // Marked before the null check, so entry acts at most once even when no camera was found.
        hasTriggered = true;
        if (cartCamera != null) {
            cartCamera.SetOffset(offset, setX, setY);
            return true;
        } else {
            Debug.LogWarning("Camera not found!");
            return false;
        }
    }

    public override bool TriggerExit(Collider2D other) {
        // Exit does not check hasTriggered, so every exit resets again while resetOnExit is on.
        if (!resetOnExit) {
            return false;
        }

        if (cartCamera != null) {
            cartCamera.ResetOffset(setX, setY);
            return true;
        } else {
            Debug.LogWarning("Camera not found!");
            return false;
        }
    }
}
