/*
 * Pauses the game and shows the tutorial panel when a 2D collider enters the trigger, then resumes
 * and hides it on a left-side press, a right-side press or the Space key. inSession guards
 * Completed, so input outside a tutorial does nothing. The input handlers added in Awake are
 * removed in OnDestroy.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour 
{
	bool inSession = false;
	Animator hand;
	/// <summary>
	/// Starting a tutorial
	/// </summary>
	public GameObject				SpaceButton, ShiftButton;
	
	public GameObject				HandMover;
	
	public GameObject				TutButtonTween;
	
	void Awake()
	{
		InputManager.onLeftSidePress += this.Completed;
		InputManager.onRightSidePress += this.Completed;
	}
	

	void Start()
	{
		hand = GUIManager.instance.GetPanel("TutorialPanel").GetComponentInChildren<Animator>();
		HandMover = GameObject.Find("HandMover");
		TutButtonTween = GameObject.Find("TutButtonTween");
	}
	
	void OnDestroy()
	{
		InputManager.onLeftSidePress -= this.Completed;
		InputManager.onRightSidePress -= this.Completed;
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		inSession = true;
		
		PlayerController.Instance.StopRailSound();
		
		PlayerController.Instance.canJump = true;
		
		// Update still runs at zero timeScale, so the Space check there can still end the session.
		Time.timeScale = 0;

		GUIManager.instance.Tween("IngamePanel", false , 0.5f);
		
		GUIManager.instance.BringInPanel("TutorialPanel", 0.5f, true, false, false);
		
		HandMover.transform.localPosition = new Vector3(0, 0, 0);
	}
	
	void Completed()
	{
		if (!inSession)
			return;
		
		inSession = false;
		Time.timeScale = 1;

		GUIManager.instance.Tween("IngamePanel", true, 0.5f);
		
		GUIManager.instance.BringOutPanel("TutorialPanel", 0, false);
		
		TutButtonTween.GetComponent<TweenPosition>().PlayReverse();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
			Completed();
	}
}
