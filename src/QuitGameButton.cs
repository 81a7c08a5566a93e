/*
 * Asks the player to confirm quitting. The prompt opens on Escape when no video, dialog, freeze or
 * listed panel is showing, or when this button is pressed down. A coroutine waits one frame, shows
 * the warning, and quits only if WarningHeeded is false afterwards.
 */
using UnityEngine;
using System.Collections;

public class QuitGameButton : MonoBehaviour {
    public MenuVideoButton videoButton;

    void Update()
    {
        if (!videoButton.watchingVideo && Input.GetKeyDown(KeyCode.Escape) && !GUIManager.instance.isFrozen && !GUIManager.instance.GetPanel("AgeGatePanel").activeInHierarchy && !GUIManager.instance.GetPanel("SettingsPanel").activeInHierarchy && !GUIManager.instance.GetPanel("ParentsPanel").activeInHierarchy
            && !GUIManager.instance.GetPanel("MissionPanel").activeInHierarchy && !GUIManager.instance.GetPanel("MissionSuccessPanel").activeInHierarchy && !GUIManager.instance.showingDialog)
                StartCoroutine(QuitGameRoutine());
    }
	
	IEnumerator QuitGameRoutine()
    {
        yield return 0;
		
		yield return GUIManager.instance.ShowWarning("Do you want to quit the game?", "Yes", "Cancel", string.Empty);
        if (!GUIManager.WarningHeeded)
        {
            Application.Quit();
        }
	}
	
	public void OnPress(bool isDown)
    {
        // Only the press-down half starts the prompt, so one tap opens one warning.
        if (!isDown)
        {
            return;
        }
		
		StartCoroutine(QuitGameRoutine());
	}
}
