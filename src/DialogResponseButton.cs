/*
 * Closes the open dialog on press-down and passes along whether this is the cancel button.
 */
using UnityEngine;

 public class DialogResponseButton : MonoBehaviour {
	public bool cancel;
		
	private void OnPress(bool isDown){
		if(!isDown){
			return;
		}
		GUIManager.instance.StopShowingDialog(cancel);
	}
}
