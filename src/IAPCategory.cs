/*
 * Holds one store category's activation limits, its display name and the IAP lists the handler
 * fills at start.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPCategory : MonoBehaviour
{
	public int minAmount;
	public int maxAmount;
	public string niceName;
	
	[HideInInspector]
	public string name;
	private IAP[] allIAPs;
	private List<IAP> activeIAPs;
	
	public string NiceName
	{
		get
		{
			// An empty niceName falls back to name.
			return niceName == string.Empty ? name : niceName;
		}
	}
	
	public IAP[] AllIAPs
	{
		get
		{
			return allIAPs;
		}
		set
		{
			allIAPs = value;
		}
	}
	
	public List<IAP> ActiveIAPs
	{
		get
		{
			return activeIAPs;
		}
		set
		{
			activeIAPs = value;
		}
	}
}
