using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A store list: one IAPButton per IAP of its categories, with a divider before each category when
/// it shows more than one. Space buys or equips the selected item.
/// </summary>
public class IAPSelector : ScrollView
{
	public IAPCategory[] categories;
	public GameObject IapButtonPrefab;
	public GameObject dividerPrefab;
	[HideInInspector]
	public IAPButton[] iapButtons;

	public IAPButton[] buttons
	{
		get
		{
			return iapButtons;
		}
	}

	/// <summary>
	/// Called by InAppPurchaseHandler.Start once the categories hold their IAPs.
	/// </summary>
	public virtual void Setup()
	{
		List<Transform> allObjects = new List<Transform>();
		List<IAPButton> allButtons = new List<IAPButton>();
		foreach (IAPCategory category in categories)
		{
			if (categories.Length > 1)
			{
				allObjects.Add(MakeDivider(category.NiceName));
			}
			foreach (IAP iap in category.AllIAPs)
			{
				GameObject buttonObj = (GameObject)Instantiate(IapButtonPrefab);
				buttonObj.name = iap.name + " button";
				buttonObj.transform.parent = scrollParent;
				buttonObj.transform.localScale = Vector3.one;
				IAPButton iapButton = buttonObj.GetComponentInChildren<IAPButton>();
				iapButton.IapName = iap.name;
				iapButton.SetScrollView(this);
				allObjects.Add(buttonObj.transform);
				allButtons.Add(iapButton);
			}
		}
		items = allObjects.ToArray();
		iapButtons = allButtons.ToArray();
		GUIManager.instance.RegisterButtons(iapButtons);
		PositionItems();
		SetupVisuals();
	}

	/// <summary>
	/// Sets up the buttons not set up yet and refreshes the others (price, owned, equipped). Null
	/// entries are the divider slots a subclass may keep.
	/// </summary>
	public void SetupVisuals()
	{
		foreach (IAPButton b in iapButtons)
		{
			if (b == null)
			{
				continue;
			}
			if (b.Iap == null)
			{
				b.Setup();
			}
			else
			{
				b.RefreshVisuals();
			}
		}
	}

	/// <summary>
	/// A "Divider" item under scrollParent labelled with the category's name; the scroll never stops on it.
	/// </summary>
	public Transform MakeDivider(string categoryName)
	{
		GameObject divider = (GameObject)Instantiate(dividerPrefab);
		divider.transform.parent = scrollParent;
		divider.name = "Divider";
		divider.GetComponentInChildren<UILabel>().text = categoryName;
		return divider.transform;
	}

	/// <summary>
	/// The list's name label shows the name of the item in the centre (none while a divider is there).
	/// </summary>
	protected override void SetLabelTexts()
	{
		IAPButton selected = GetSelectedItem().GetComponentInChildren<IAPButton>();
		if (selected != null)
		{
			nameLabel.text = selected.Iap.NiceName;
		}
	}

	/// <summary>
	/// Showing the list brings its buttons up to date, also for a subclass whose Setup builds them
	/// without setting them up.
	/// </summary>
	public override void Show()
	{
		base.Show();
		SetupVisuals();
	}

	protected override void Update()
	{
		if (!GUIManager.instance.isFrozen && Input.GetKeyDown(KeyCode.Space))
		{
			IAPButton selected = GetSelectedItem().GetComponentInChildren<IAPButton>();
			if (selected != null)
			{
				selected.SendMessage("OnPress", true);
				selected.SendMessage("OnPress", false);
			}
		}
		UpdateWithoutSpaceInput();
	}

	/// <summary>
	/// The scrolling alone, for lists where Space does not press the selected item.
	/// </summary>
	protected void UpdateWithoutSpaceInput()
	{
		base.Update();
	}
}
