/*
 * Looks up the main camera's CartCamera once in Awake, then on its first trigger entry asks that
 * camera to reset its offset on the axes chosen by resetX and resetY.
 */
using UnityEngine;

/// <summary>
/// Reset camera offset event script.
/// </summary>
public class TriggerResetCameraOffset : TriggerBase {
    private CartCamera cartCamera;
	
	[SerializeField]
	private bool resetX = true;
	[SerializeField]
	private bool resetY = true;
	
	private void Awake() {
        cartCamera = Camera.main.GetComponent<CartCamera>();
    }

    public override bool TriggerEnter(Collider2D other) {
        if (hasTriggered) {
            return false;
        }

        // Set before the camera check, so even a missing camera uses up the single trigger.
        hasTriggered = true;
        if (cartCamera != null) {
			cartCamera.ResetOffset(resetX, resetY);
            return true;
        } else {
            Debug.LogWarning("Camera not found!");
            return false;
        }
    }
}
