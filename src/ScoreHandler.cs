/*
 * Adds the points passed to AddScore to a private total that starts at zero.
 */
using UnityEngine;

public class ScoreHandler : MonoBehaviour {
	int score = 0;
	
	
	
	public void AddScore(int score)
	{
		this.score += score;
	}
}
