/*
 * On press, asks the player to confirm leaving the app and opens an external page in the browser
 * if they accept.
 */
using UnityEngine;
using System.Collections;

public class EmailCaptureButton : MonoBehaviour {
	void OnPress(bool isDown){
		if(!isDown){
			return;
		}
		StartCoroutine(OpenEmailCapture());
	}

	IEnumerator OpenEmailCapture(){
		yield return GUIManager.instance.ShowWarning("This will take you out of the 7D Mine Train app. OK?","Yes","Cancel",string.Empty);
		// The page opens only when WarningHeeded is false after the warning closes.
		if(!GUIManager.WarningHeeded){
			Application.OpenURL("http://books.example/email/default.html");
		}
	}
}
