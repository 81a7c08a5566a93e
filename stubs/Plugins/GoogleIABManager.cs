// Stand-in for the Google Play billing plugin's GoogleIABManager (the plugin is not on these
// machines): the events through which the store answers. Its hidden object, made on first use and
// kept across scene loads, answers each GoogleIAB call one frame later. When the world is reset the
// object goes, and with it the pending answers, the armed purchases and the subscribers.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;

	private static GoogleIABManager instance;
	private readonly List<string> armed = new List<string>();

	private static GoogleIABManager Instance
	{
		get
		{
			if (instance == null)
			{
				var host = new GameObject("GoogleIABManager");
				DontDestroyOnLoad(host);
				instance = host.AddComponent<GoogleIABManager>();
			}
			return instance;
		}
	}

	internal static void AnswerInit()
	{
		Later(delegate
		{
			if (billingSupportedEvent != null)
			{
				billingSupportedEvent();
			}
		});
	}

	internal static void AnswerQueryInventory()
	{
		Later(delegate
		{
			if (queryInventorySucceededEvent != null)
			{
				queryInventorySucceededEvent(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
			}
		});
	}

	internal static void AnswerPurchase(string sku)
	{
		bool paid = Instance.armed.Remove(sku);
		Later(delegate
		{
			if (paid && purchaseSucceededEvent != null)
			{
				purchaseSucceededEvent(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
			}
			else if (!paid && purchaseFailedEvent != null)
			{
				purchaseFailedEvent("Purchase failed: no payment was made.");
			}
		});
	}

	internal static void Arm(string productId)
	{
		Instance.armed.Add(productId);
	}

	private static void Later(Action answer)
	{
		Instance.StartCoroutine(Instance.AnswerNextFrame(answer));
	}

	private IEnumerator AnswerNextFrame(Action answer)
	{
		yield return null;
		answer();
	}

	private void OnDestroy()
	{
		billingSupportedEvent = null;
		billingNotSupportedEvent = null;
		queryInventorySucceededEvent = null;
		queryInventoryFailedEvent = null;
		purchaseSucceededEvent = null;
		purchaseFailedEvent = null;
	}
}
