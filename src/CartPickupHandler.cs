using UnityEngine;

/// <summary>
/// Same pinning as the obstacle handler for the pickup box, with no player hooks.
/// </summary>
public class CartPickupHandler : MonoBehaviour {
	
	Transform ownTransform;
	Vector3 position;
	Quaternion rotation;
	BoxCollider2D coll;
	Rigidbody2D rb;
	
	float height, width;

	void Awake(){
		ownTransform = transform;
		position = ownTransform.localPosition;
		rotation = ownTransform.localRotation;
		coll = GetComponent<BoxCollider2D>();
		height = coll.size.y;
		width = coll.size.x;
		// Moved up by half its height so the bottom edge rests on the local origin.
		coll.center = Vector2.up * height / 2f;
		rb = rigidbody2D;
	}
	
	
	// Cart physics can be buggy in certain scenarios
	// If the user spams taps for example (so spamming
	// jump + and the wheel), making it jump higher every
	// time. Physics can go crazy, its best to lock it to 
	// a certain position, since it is just a wrapper for the
	// wheel
	void FixedUpdate(){
		ownTransform.localPosition = position;
		ownTransform.localRotation = rotation;
		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0f;
	}

	public BoxCollider2D Box {
		get {
			return coll;
		}
	}
	
	/// <summary>
	/// Sets the collision radius for the dude
	/// Use -1 for the value you don't want to change. Height is y, width is x
	/// </summary>
	/// <param name='height'>
	/// Height.
	/// </param>
	/// <param name='width'>
	/// Width.
	/// </param>
	public void SetCollisionRadius(float height, float width){
		// Negative values keep the current size on that axis; the center is moved to keep the
		// bottom fixed.
		coll.size = new Vector2(width >= 0f ? width : coll.size.x, height >= 0f ? height : coll.size.y);
		coll.center = Vector2.up * coll.size.y / 2f;
	}
	
	public void ResetCollisionRadius(){
		coll.size = new Vector2(width, height);
		coll.center = Vector2.up * height / 2f;
	}
}
