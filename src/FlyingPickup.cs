using UnityEngine;

/// <summary>
/// A bonus gem that PlayerController sends out every 30 to 60 seconds: it appears in the air ahead
/// of the player and pays its score when the cart's pickup collider reaches it or Grumpy's goat
/// eats it. Left behind by as far as it appeared ahead, it goes away unpaid.
/// </summary>
public class FlyingPickup : MonoBehaviour
{
	public static FlyingPickup instance;

	public int score = 10;
	public Vector3 spawnOffset = new Vector3(20f, 4f, 0f);

	void Awake()
	{
		instance = this;
		// Waits hidden until PlayerController sends it out.
		gameObject.SetActive(false);
	}

	void OnEnable()
	{
		transform.position = PlayerController.Instance.transform.position + spawnOffset;
	}

	void Update()
	{
		if(transform.position.x < PlayerController.Instance.transform.position.x - spawnOffset.x)
		{
			Deactivate();
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.GetComponent<CartPickupHandler>())
		{
			GetEaten();
		}
	}

	/// <summary>
	/// Pays out, whether the cart collected it or the goat ate it.
	/// </summary>
	public void GetEaten()
	{
		GameManager.instance.AddScore(score);
		Deactivate();
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}
}
