/*
 * On press-down, starts a coroutine that saves the configured gem amount and then yields one
 * frame.
 */
using UnityEngine;
using System.Collections;

public class PurchaseGemsButton : MonoBehaviour
{
	public int gemAmount;
		
	void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}
		
		StartCoroutine(BuyGemsRoutine());
	}
	
	IEnumerator BuyGemsRoutine()
	{
		SaveManager.instance.SaveGems(gemAmount);
		
		yield return 0;
	}
}
