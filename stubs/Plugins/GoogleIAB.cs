// Stand-in for the Google Play billing plugin's GoogleIAB (the plugin is not on these machines): the
// calls into the store. Each is answered a frame later through GoogleIABManager's events, as the
// device's store would answer: billing is supported, the inventory holds no purchases and no
// products, and every purchase fails (nothing is paid), unless a test armed it with
// SucceedNextPurchase.
public static class GoogleIAB
{
	public static void init(string publicKey)
	{
		GoogleIABManager.AnswerInit();
	}

	public static void queryInventory(string[] skus)
	{
		GoogleIABManager.AnswerQueryInventory();
	}

	public static void purchaseProduct(string sku)
	{
		GoogleIABManager.AnswerPurchase(sku);
	}

	/// <summary>For tests only: the next purchaseProduct of this product id succeeds, once.</summary>
	public static void SucceedNextPurchase(string productId)
	{
		GoogleIABManager.Arm(productId);
	}
}
