using System;
using UnityEngine;

/// <summary>
/// Opening closes straight away with an empty message and destroys the object, so no popup is
/// shown.
/// </summary>
public class GIEmailCapture : MonoBehaviour
{
#region "Constants"
    public const string MESSAGE_SERVICE_UNAVAILABLE = "SERVICE_UNAVAILABLE";
#endregion

#region "Member Variables"
    public delegate void CloseEmailCaptureDelegate(string message);
    private CloseEmailCaptureDelegate m_CloseEmailCaptureDelegate;
#endregion

    // Use this for initialization
	void Start ()
    {
		
	}

    // Static function that can be called from anywhere
    public static void OpenEmailCapturePopup(CloseEmailCaptureDelegate closeEmailCaptureDelegate = null)
    {
        // Look for existing instance
        GameObject goEmailCaptureInst = GameObject.Find("GIEmailCapture");
        if (goEmailCaptureInst == null)
        {
            // Create new GameObject if not active
            goEmailCaptureInst = new GameObject("GIEmailCapture");
        }

        // Add script to object if not exist
        GIEmailCapture gicScript = goEmailCaptureInst.GetComponent<GIEmailCapture>();
        if (gicScript == null)
        {
            gicScript = goEmailCaptureInst.AddComponent<GIEmailCapture>();
        }

        // Open Email capture
        gicScript.OpenEmailCapture(closeEmailCaptureDelegate);
    }

    // Function to open the email capture
    public void OpenEmailCapture(CloseEmailCaptureDelegate closeEmailCaptureDelegate = null)
    {
        m_CloseEmailCaptureDelegate = closeEmailCaptureDelegate;

        CloseEmailCapture(String.Empty);
    }

    // Function to close for clean up
    private void CloseEmailCapture(string message)
    {
        if (m_CloseEmailCaptureDelegate != null)
        {
            m_CloseEmailCaptureDelegate(message);
        }

        // Destroy itself
        Destroy(gameObject);
    }
}
