/*
 * Shows the score multiplier from GameManager.onMultiplierUpdate on a UILabel. Zero blanks the
 * label; any other value shows x and the number and plays a scale bump along bumpCurve. Each game
 * start resets the scale.
 */
using System.Collections;
using UnityEngine;

[RequireComponent((typeof(UILabel)))]
public class MultiplierLabelSubscriber : MonoBehaviour
{
	private UILabel label;
	public AnimationCurve bumpCurve;
	public float bumpDuration;
	
	private void Awake()
	{
		this.label = GetComponent<UILabel>();
		this.label.text = string.Empty;
		GameManager.onMultiplierUpdate += UpdateMultiplier;
		GameManager.onStartGame += StartGame;
	}

	private void OnDestroy()
	{
		GameManager.onMultiplierUpdate -= UpdateMultiplier;
		GameManager.onStartGame -= StartGame;
	}

	private void StartGame()
	{
		transform.localScale = Vector3.one;
	}
	
	private void UpdateMultiplier(int multiplier)
	{
		if (multiplier == 0)
		{
				label.text = string.Empty;
		}
		else
		{
			label.text = "x" + multiplier;
			StartCoroutine(Bump());
		}
	}

	private IEnumerator Bump()
	{
		float timer = 0;
		while (timer < 1)
		{
			// timer runs from 0 to 1 over bumpDuration seconds: with 0.5 s, each second adds 2.
			timer += Time.deltaTime / this.bumpDuration;
			float scale = bumpCurve.Evaluate(timer);
			transform.localScale = new Vector3(scale, scale, 1);
			yield return 0;
		}
		transform.localScale = Vector3.one;
	}
}
