using UnityEngine;

/// <summary>
/// One item of the store catalogue, on an object under its IAPCategory. InAppPurchaseHandler names it,
/// sets its category and keeps and saves whether it is purchased and active (equipped).
/// </summary>
public class IAP : MonoBehaviour
{
	public int cost;
	public int index;
	public bool alwaysGet;
	public string niceName;

	public delegate void GuiChangedEvent(bool changeCartGraphics);
	public event GuiChangedEvent GuiChanged;

	private IAPBundle bundle;

	public string NiceName
	{
		get
		{
			return niceName == string.Empty ? name : niceName;
		}
	}

	public IAPCategory Category
	{
		get;
		set;
	}

	public virtual bool Purchased
	{
		get;
		set;
	}

	public bool Active
	{
		get;
		set;
	}

	/// <summary>
	/// The bundle that grants this item, or null.
	/// </summary>
	public IAPBundle Bundle
	{
		get
		{
			return bundle;
		}
	}

	public void AddToBundle(IAPBundle iapBundle)
	{
		bundle = iapBundle;
	}

	/// <summary>
	/// Tells the buttons showing this item that its state changed.
	/// </summary>
	public void ChangeGui()
	{
		if (GuiChanged != null)
		{
			GuiChanged(true);
		}
	}
}
