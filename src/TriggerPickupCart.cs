/*
 * Holds a cart at a pickup point and hands it to the player. Unless the 7D Cart purchase is
 * active, Activate releases any held cart to CartManager, takes a new one 0.2 units up and plays
 * its Stationary animation; Deactivate releases it. A grounded player entering receives the cart,
 * and the pickup records mission progress and the tutorial. It then clears its reference so the
 * cart is no longer this trigger's to release.
 */
using UnityEngine;

public class TriggerPickupCart : TriggerBase
{
	private CartBase cart;

	public CartBase Cart
	{
		get
		{
			return cart;
		}
	}

    [SerializeField]
    private GameObject tutorialArrow;

	public override void Activate()
	{
        if (InAppPurchaseHandler.Instance.IsIAPActive("7D Cart"))
        {
            return;
        }
		if(cart != null)
		{
			CartManager.instance.ReleaseCart(cart);
		}
		cart = CartManager.instance.GetCart(transform, Vector3.up * 0.2f, Vector3.zero);
		if(cart != null)
		{
			cart.GetComponent<Animator>().Play("Stationary");
			base.Activate();
		}
		// The arrow shows only while the pickup tutorial is unsaved and a cart was actually
		// obtained.
		tutorialArrow.SetActive(!SaveManager.instance.HasValue("CartPickupTutorialCompleted") && cart != null);
	}

	public override void Deactivate()
	{
		if(cart != null)
		{
			CartManager.instance.ReleaseCart(cart);
			cart = null;
		}
		base.Deactivate();
	}

	public override bool TriggerEnter(Collider2D other)
	{
        if (hasTriggered || cart == null)
        {
            return false;
        }

        CartObstacleHandler handler = other.GetComponent<CartObstacleHandler>();
        if (handler == null)
        {
            return false;
        }

        PlayerController player = handler.GetPlayerController();
        if (player == null)
        {
            return false;
        }

        if (player.IsFlying)
        {
            return false;
        }

        hasTriggered = true;
        base.TriggerEnter(other);
        player.DeactivateCartPickups(cart);
        MissionHandler.Instance.AddProgress(14, 1);
        SoundManager.PlayDialog("Start", cart, true);

        player.AddCart(cart);

        cart.GetComponent<Animator>().Play("Idle");
        
        cart = null;

        tutorialArrow.SetActive(false);
        SaveManager.instance.CompleteTutorial("CartPickupTutorialCompleted");
        return true;
	}

	public override bool TriggerExit(Collider2D other)
	{
		base.TriggerExit(other);
		return false;
	}
}
