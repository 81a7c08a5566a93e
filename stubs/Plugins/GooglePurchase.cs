// Stand-in for the Google Play billing plugin's GooglePurchase (the plugin is not on these machines):
// a purchase as the billing stand-in reports it.
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased
	}

	public string productId;
	public GooglePurchaseState purchaseState;
}
