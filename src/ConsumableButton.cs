/*
 * In-game button that spends one consumable item per run. Start looks up the Consumable by
 * IapName, subscribes to the game-start and first-module events, and hides the button. On game
 * start the button tweens in and shows the count. Each press toggles a pending use, shown by
 * dimming and by previewing the count after use. When the first module is passed, Hide tweens the
 * button away and consumes the item only if a use is pending.
 */
using UnityEngine;

public class ConsumableButton : MonoBehaviour
{
	public string IapName;
	private UISprite sprite;
	public UILabel nameLabel;
	public UILabel amountLabel;
	
	/// <summary>
	/// Stays null if the IAP name does not resolve, which OnPress and UpdateVisuals check for.
	/// </summary>
	private Consumable consumable;

	private bool activated;

	void OnDestroy()
	{
		// Start subscribes the events whether or not consumable was found.
		GameManager.onPostStartGame -= StartGame;
		PlayerController.afterFirstModule -= Hide;
	}
	
	void Start()
	{
		sprite = GetComponentInChildren<UISprite>();
		consumable = (Consumable)InAppPurchaseHandler.Instance.GetIAP(IapName);
		
		GameManager.onPostStartGame += StartGame;
		PlayerController.afterFirstModule += Hide;
		
		Hide();
	}
	
	private void StartGame()
	{
		gameObject.SetActive(true);
		activated = false;
		// This clears any use left active from the last run before the player can choose again.
		consumable.Active = false;
		
        UpdateVisuals();
		
		transform.parent.GetComponent<TweenPosition>().Play();
		
	}
	
	private void Hide()
	{
		GetComponent<UIButton>().enabled = false;
		transform.parent.GetComponent<TweenPosition>().PlayReverse();
		
		// The item is consumed only here, so a press only marks intent and can be undone until the
		// first module ends.
		if(activated)
		{
			consumable.Active = true;
			InAppPurchaseHandler.Instance.ConsumeConsumable(consumable);
			FlurryHandler.TrackGameEvent("ingame", "usedConsumable_" + IapName, "n/a");
		}
	}
	
	void OnPress(bool isDown)
	{
		if(!isDown) return;
		if(!consumable) return;
		
		if(		consumable.CurrentAmount <= 0)
		{
			return;
		}
	
		if(activated)
		{
			activated = false;
			sprite.alpha = 1;
			amountLabel.text = consumable.CurrentAmount+"/"+consumable.maxAmount;
		}
		else
		{
			activated = true;
			sprite.alpha = 0.5f;
			// The label previews the count after use, so 2 owned of 3 reads 1/3; CurrentAmount
			// itself stays unchanged until Hide.
			amountLabel.text= (consumable.CurrentAmount-1)+"/"+consumable.maxAmount;
		}
	}
	
	public void UpdateVisuals()
	{
		if(consumable == null)
		{
			return;
		}
		if(consumable.CurrentAmount == 0)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
			sprite.alpha = 1;
			amountLabel.text = consumable.CurrentAmount+"/"+consumable.maxAmount;
 		}
	}
}
