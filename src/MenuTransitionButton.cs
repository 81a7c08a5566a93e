using UnityEngine;

/// <summary>
/// Swaps the current panel for another one, as the pause button brings in the pause menu.
/// </summary>
public class MenuTransitionButton : MonoBehaviour
{
	public string panel;
	public float time;

	public void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}

		GUIManager.instance.BringOutPanel(GUIManager.instance.CurrentPanel, time);
		GUIManager.instance.BringInPanel(panel, time);
	}
}
