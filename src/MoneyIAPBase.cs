/// <summary>
/// Holds a real-money product's price, per-store ids and display text; id always returns the
/// Android id.
/// </summary>
public class MoneyIAPBase : IAP
{
	public string id
	{
		get { return idAndroid; }
	}

	public string realMoneyCost;
	
	public string id_iOS;
	public string idAndroid;
	public string idAmazon;
	public string idMacOSX;

	public string alreadyGotText;

	public bool bestValue;

	public string amount;
	public string currency;
	public string locale;
}
