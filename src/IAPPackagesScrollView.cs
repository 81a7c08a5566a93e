/// <summary>
/// The store list of real-money packages (gem packs and bundles). Its buttons know it as their
/// packages list, which they refresh after a bundle purchase.
/// </summary>
public class IAPPackagesScrollView : IAPSelector
{
	private static IAPPackagesScrollView instance = null;
	public static IAPPackagesScrollView Instance
	{
		get
		{
			return instance;
		}
	}

	protected override void Awake()
	{
		instance = this;
		base.Awake();
	}

	/// <summary>
	/// InAppPurchaseHandler.Start sets up every IAPSelector it finds and then Instance again, so the
	/// buttons are built the first time only.
	/// </summary>
	public override void Setup()
	{
		if (iapButtons.Length == 0)
		{
			base.Setup();
		}
		foreach (IAPButton b in iapButtons)
		{
			b.SetPackagesScrollView(this);
		}
	}
}
