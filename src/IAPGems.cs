/*
 * A real-money product whose gemAmount is passed to SaveGems when bought.
 */
using UnityEngine;

public class IAPGems : MoneyIAPBase
{
	public int gemAmount;
}
