using UnityEngine;

public class OnPressSpecial : MonoBehaviour {

	private InputManager inputManager;

	// Use this for initialization
	void Awake () {
		inputManager = transform.root.GetComponent<InputManager>();
	}

	/// <summary>
	/// The special action fires on the press, as the Shift key's does; the release calls the
	/// release handler.
	/// </summary>
	void OnPress(bool isDown)
	{
		if (isDown)
		{
			inputManager.SpecialButtonPress();
		} else {
			inputManager.SpecialButtonRelease();
		}
	}
}
