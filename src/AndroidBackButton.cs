/*
 * Turns an Escape key press into a press and release sent to this object's own handlers, depending
 * on dialog and freeze state.
 */
using UnityEngine;

public class AndroidBackButton : MonoBehaviour {
	public bool ignoreIfNotShowingWarning = false;
	public bool neverIgnore=false;
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)){
			// Passes always with neverIgnore; otherwise it passes during a dialog when
			// ignoreIfNotShowingWarning is set, or while the GUI is unfrozen when it is clear.
			if(neverIgnore || (GUIManager.instance.showingDialog && ignoreIfNotShowingWarning || !GUIManager.instance.isFrozen && !ignoreIfNotShowingWarning)){
				SendMessage("OnPress",true);
				SendMessage("OnPress",false,SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
