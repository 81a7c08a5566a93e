/*
 * Toggles tutorials. If any tutorial is completed, the label reads "Reset" and a press restores
 * them; otherwise it reads "Hide" and a press removes them. The label refreshes on every tutorial
 * completion.
 */
using UnityEngine;

public class RestoreTutorialsButton : MonoBehaviour
{
	UILabel label;
	bool anyCompleted;
	
	void Awake()
	{
		label = GetComponentInChildren<UILabel>();
		
		SaveManager.onTutorialComplete += UpdateLabel;
		UpdateLabel();
	}
	
	void OnDestroy()
	{
		// Unsubscribes from the static event so it no longer calls into this destroyed object.
		SaveManager.onTutorialComplete -= UpdateLabel;
	}
	
	void UpdateLabel()
	{
		anyCompleted = SaveManager.instance.AnyTutorialsCompleted();
		
		if(anyCompleted)
		{
			label.text = "Reset Tutorials";
		}
		else
		{
			label.text = "Hide Tutorials";
		}
	}
	
	void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}
		
		if(anyCompleted)
		{
			SaveManager.instance.RestoreTutorials();
		}
		else
		{
			SaveManager.instance.RemoveTutorials();
		}
		
		UpdateLabel();
	}
}
