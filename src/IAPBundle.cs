/// <summary>
/// A real-money package granting the IAPs in contents: items that sit in their own categories
/// elsewhere in the catalogue, or other bundles.
/// </summary>
public class IAPBundle : MoneyIAPBase
{
	public IAP[] contents;

	/// <summary>
	/// Marks everything the bundle grants purchased and equips what is not yet equipped through
	/// InAppPurchaseHandler, which saves the equipped list; the callers save the purchases.
	/// changeGui refreshes the items' buttons, for the caller that does not refresh them itself.
	/// </summary>
	public void ActivateAllIAPs(bool changeGui)
	{
		foreach (IAP iap in contents)
		{
			iap.Purchased = true;
			if (iap is IAPBundle)
			{
				((IAPBundle)iap).ActivateAllIAPs(changeGui);
			}
			if (!iap.Active)
			{
				InAppPurchaseHandler.Instance.ActivateIAP(iap);
			}
			if (changeGui)
			{
				iap.ChangeGui();
			}
		}
	}

	/// <summary>
	/// Once everything the bundle holds is owned there is nothing left to sell: the bundle counts as
	/// purchased, so its button shows it as got and takes no more purchases.
	/// </summary>
	public void ConsiderDisabling()
	{
		foreach (IAP iap in contents)
		{
			if (!iap.Purchased)
			{
				return;
			}
		}
		Purchased = true;
		ChangeGui();
	}
}
