/*
 * An in-app purchase with a count, which counts as purchased while CurrentAmount is above zero.
 */
using UnityEngine;

public class Consumable : IAP
{
	public int maxAmount = 3;
	
	private int currentAmount;
	public int CurrentAmount
	{
		get
		{
			return currentAmount;
		}
		set
		{
			currentAmount = value;
		}
	}

	public override bool Purchased {
		get {
			return currentAmount > 0;
		}
		// Setting false empties the count; setting true raises an empty count to 1 and leaves a
		// positive count as it is.
		set {
			if(!value)
			{
				currentAmount = 0;
			}
			else if(currentAmount == 0)
			{
				currentAmount = 1;
			}
		}
	}
}
