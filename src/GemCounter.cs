using UnityEngine;

/// <summary>
/// The menu's total gems label: whenever the saved gems change it counts the shown number to the
/// new total over countDuration seconds.
/// </summary>
[RequireComponent (typeof (UILabel))]
public class GemCounter : MonoBehaviour
{
	public float countDuration = 1f;

	UILabel label;
	float shown;
	float countSpeed;
	bool counting;

	public bool IsCounting
	{
		get { return counting; }
	}

	void Awake()
	{
		label = GetComponent<UILabel>();

		SaveManager.GemsChanged += StartCounting;
	}

	void Start()
	{
		// The total at start is shown as it is, not counted.
		shown = SaveManager.instance.Gems;
		label.text = SaveManager.instance.Gems.ToString();
	}

	void OnDestroy()
	{
		SaveManager.GemsChanged -= StartCounting;
	}

	void StartCounting()
	{
		counting = true;
		countSpeed = Mathf.Abs(SaveManager.instance.Gems - shown) / countDuration;
	}

	void Update()
	{
		if(!counting)
		{
			return;
		}

		shown = Mathf.MoveTowards(shown, SaveManager.instance.Gems, countSpeed * Time.deltaTime);
		label.text = Mathf.RoundToInt(shown).ToString();
		counting = shown != SaveManager.instance.Gems;
	}
}
