/*
 * Mirrors the special-power value from GameManager.onSpecialUpdate onto the slider on this object.
 * When the value is 1, it plays a Bump animation on the parent, repeating at most every 5 seconds
 * while the value stays full. On the update where the value first becomes full, it plays a sound
 * as well. Until the special tutorial is saved as complete, that same update also brings in the
 * tutorial panel, hides the pause button and freezes time.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class SpecialEnergySubscriber : MonoBehaviour 
{
	[SerializeField]
	private Collider targetCollider;

	public GameObject SpaceButton;
	public GameObject ShiftButton;
	public GameObject HandMover;

	private UISlider progressBar;

    public GameObject specialPowerReadyLabelOffset;
    private float timeLastBump;
    private Animator hand;

    private void Awake()
	{
		progressBar = GetComponent<UISlider>();
		GameManager.onSpecialUpdate += HandleonSpecialUpdate;

        specialPowerReadyLabelOffset.transform.localPosition = new Vector3(-260,0,0);
	}

    private void Start()
    {
        hand = GUIManager.instance.GetPanel("TutorialPanel").GetComponentInChildren<Animator>();
    }

	private void OnDestroy()
	{
		GameManager.onSpecialUpdate -= HandleonSpecialUpdate;
	}

	private void HandleonSpecialUpdate(float specialPower)
	{
        // The first clause catches the step to full, because the slider still holds the old value
        // when 1 arrives; the second repeats the bump while full once more than 5 seconds have
        // passed since timeLastBump.
        if((progressBar.value != 1 && specialPower == 1) || (specialPower == 1 && Time.time > timeLastBump + 5))
        {
            timeLastBump = Time.time;
            transform.parent.GetComponent<Animator>().Play("Bump");
            if (progressBar.value != 1 && specialPower == 1)
            {
                SoundManager.PlaySoundEvent("SFX/General/SpecialMoveIndicator");
                if (!SaveManager.instance.HasValue("SpecialTutorialCompleted"))
                {
                    GUIManager.instance.BringInPanel("TutorialPanel", 0.5f, true, false, true);
                    hand.Play("Tutorial_BringIn_Special");
                    GUIManager.instance.specialTutorialTween.PlayForward();
                    GUIManager.instance.ActivatePauseButton(false);
                    Time.timeScale = 0;
                }
            }
        }
        progressBar.value = specialPower;
	}
}
