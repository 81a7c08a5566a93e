/*
 * Shows each score from GameManager.onScoreUpdate on the label as prefix, number and suffix, for
 * example "+25 points" with the defaults. It unsubscribes when destroyed.
 */
using UnityEngine;

[RequireComponent (typeof (UILabel))]
public class ScoreLabelSubscriber : MonoBehaviour
{
	UILabel label;
	[SerializeField] private string suffix = " points";
	[SerializeField] private string prefix = "+";

	void Awake()
	{
		label = GetComponent<UILabel>();
		
		GameManager.onScoreUpdate += UpdateScore;
	}
	
	void OnDestroy()
	{
		GameManager.onScoreUpdate -= UpdateScore;
	}
	
	void UpdateScore(int score)
	{
		label.text = prefix + score.ToString() + suffix;
	}
}
