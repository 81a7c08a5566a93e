/*
 * On press, opens androidLink when it is non-empty and otherwise shows a warning dialog through
 * GUIManager; releases are ignored.
 */
using UnityEngine;

public class WebLinkButton : MonoBehaviour {

	[SerializeField]string iosLink;
	[SerializeField]string androidLink;
	[SerializeField]string macLink;

	private void OnPress(bool isDown)
	{
		if(!isDown)
			return;

		if(androidLink != string.Empty)
			Application.OpenURL(androidLink);
		else 
			GUIManager.instance.ShowWarning("NOT IMPLEMENTED", "Yes","Cancel",string.Empty);
	}
}
