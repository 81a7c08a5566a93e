/*
 * Shows the saved record distance on a UILabel as a whole number (12.7 shows as 12), or "No
 * record!" when it is zero. The label refreshes on every high-score event until the object is
 * destroyed.
 */
using UnityEngine;

[RequireComponent (typeof (UILabel))]
public class RecordKeeper : MonoBehaviour
{
	UILabel label;
	
	void Awake()
	{
		label = GetComponent<UILabel>();
		
		SaveManager.onHighScore += UpdateDistance;
	}
	
	void Start()
	{
		UpdateDistance(SaveManager.instance.Record);
	}
	
	void OnDestroy()
	{
		SaveManager.onHighScore -= UpdateDistance;
	}
	
	void UpdateDistance(float distance)
	{
		if(distance == 0.0f)
			label.text = "No record!";
		else
			label.text = ((int)distance).ToString();
	}
}
