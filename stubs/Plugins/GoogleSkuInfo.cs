// Stand-in for the Google Play billing plugin's GoogleSkuInfo (the plugin is not on these machines): a
// product of the store's inventory. The billing stand-in offers none.
public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
	public string priceCurrencyCode;
}
