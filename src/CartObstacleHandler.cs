using UnityEngine;

/// <summary>
/// Wraps the cart's obstacle collider: passes hits and jumps on to the player and pins itself to
/// its parent each physics step.
/// </summary>
public class CartObstacleHandler : MonoBehaviour {
	[SerializeField] PlayerController playerController;

	bool invincible;
	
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
		// The box is moved up by half its height so its bottom edge sits on the local origin.
		coll.center = Vector2.up * height / 2f;
		rb = rigidbody2D;
		
		playerController.onVulnerable += OnVulnerable;
		playerController.onInvulnerable += OnInvulnerable;
	}
	
	void OnDestroy(){
		playerController.onVulnerable -= OnVulnerable;
		playerController.onInvulnerable -= OnInvulnerable;
	}
	
	// Cart physics can be buggy in certain scenarios
	// If the user spams taps for example (so spamming
	// jump + and the wheel), making it jump higher every
	// time. Physics can go crazy, its best to lock it to 
	// a certain position, since it is just a wrapper for the
	// wheel
	void FixedUpdate(){
		// Resets the local pose and clears both velocities on every physics step, so the physics
		// engine can never move this box.
		ownTransform.localPosition = position;
		ownTransform.localRotation = rotation;
		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0f;
	}
	
	public bool HandleCollision(ObstacleBase other){
		playerController.HandleCollision(other);
		
		// If we are invincible, don't do anything
		return invincible;
	}

	void OnInvulnerable(){
		invincible = true;
	}
	
	void OnVulnerable(){
		invincible = false;
	}
	
	// Used by the environment to make the player jump after colliding
	public void ObstacleJump(float bigJumpStrength, float autoJumpStrength, float jumpJuice = -1){
		playerController.ObstacleJump(bigJumpStrength, autoJumpStrength, jumpJuice);
	}
	
	public bool WasGrounded(){
		return playerController.WasGrounded();
	}
	
	// Used by the platforms see the steepness of the player and whether it is going
	// to fall
	public float GetJumpVelocity(){
		return playerController.GetJumpingVelocity();
	}
	
	public PlayerController GetPlayerController(){
		return playerController;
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
		// A negative value keeps the current size on that axis, and the box is moved again so its
		// bottom stays on the origin.
		coll.size = new Vector2(width >= 0f ? width : coll.size.x, height >= 0f ? height : coll.size.y);
		coll.center = Vector2.up * coll.size.y / 2f;
	}
	
	public void ResetCollisionRadius(){
		// Goes back to the size read in Awake, not to an earlier SetCollisionRadius value.
		coll.size = new Vector2(width, height);
		coll.center = Vector2.up * height / 2f;
	}
}
