using UnityEngine;
using System.Collections;

/// <summary>
/// Follows the target horizontally every physics step, moves vertically only past a dead band,
/// smooths that height, zooms with the rider's x speed and adds a shake offset on top.
/// </summary>
public class CartCamera : MonoBehaviour {
	[SerializeField] PlayerController playerController;
	[SerializeField] Transform targetTransform;
	[SerializeField] Vector3 offset = Vector3.forward * -15f;
	[SerializeField] float yDistanceThreshold = 1f;
	[SerializeField] float targetMaxSpeed = 40f;
	
	[SerializeField] float interpolationTargetTime = 0.1f;
	[SerializeField] float interpolationMaxSpeed = 10f;
	[SerializeField] float changeOffsetTime = 1f;
	[SerializeField] float lowerScreenThreshold = 0.15f;
	[SerializeField] float minOffset = 1f;
	[SerializeField] float maxOffset = 2f;
	public float slowZoom;
	public float fastZoom;
	public float cameraZoomSpeed;
	public float speedLimitMinForZoom;
	public float speedLimitMaxForZoom;
	
	
	// Interpolation vars
	float targetY;
	float smoothDampTargetY;
	float currentY;
	float yVelocity;
	Vector3 velocity;
	
	// Camera variables
	bool alwaysGrounded;
	
	Vector3 initialOffset = Vector3.zero;
	Vector3 initialPosition = Vector3.zero;
	
	// Singleton
	static CartCamera mInstance;
	
	//Camera Shake	
	Vector2 shakePower;
	float minShakeThreshold = 0.01f;
	// Camera Shake direction
	bool shaking = false;
	Vector3 shakeOffset;
	
	public delegate void CameraEvent();
	public static event CameraEvent onCameraIsSetup;
	
	public static CartCamera Instance{
		get{
			return mInstance;
		}
	}  
	
	void Awake(){
		GameManager.onPostStartGame += StartGame;
		mInstance = this;
		initialOffset = offset;
		
		ResetPosition();
	}
	
	void OnDestroy(){
		if(mInstance == this){
			mInstance = null;
		}
		
		GameManager.onPostStartGame -= StartGame;
	}
	
	void StartGame(){
		if(GUIManager.instance.SnowParticleSystem != null)
			GUIManager.instance.SnowParticleSystem.GameStateChange(true);
		
		shaking = false;
		alwaysGrounded = true;
	
		offset = initialOffset;
		if(targetTransform != null)
			initialPosition = targetTransform.position;
		
		// Reset the platform and camera to the active type
		targetY = initialPosition.y + offset.y;
		smoothDampTargetY = initialPosition.y + offset.y;
		currentY = initialPosition.y + offset.y;
		transform.position = new Vector3(initialPosition.x + offset.x, currentY, offset.z);
		
		if(onCameraIsSetup != null)
			onCameraIsSetup();
	}
	
	public void ResetPosition(){
		transform.position = new Vector3(initialPosition.x + offset.x, initialPosition.y + offset.y, offset.z);
	}
	
	// We update at a Fixed step in order to keep it in sync
	// with the character
	void FixedUpdate(){
		if(playerController.IsDead() || !playerController.IsPlaying()){
			// When dead or not playing, the camera keeps drifting with its last velocity instead of
			// stopping at once.
			transform.position += velocity * Time.fixedDeltaTime;
			// Keeps 0.2 of the drift per second of fixed time, so after one second only a fifth of
			// the motion is left.
			velocity *= Mathf.Pow(0.2f, Time.fixedDeltaTime);
		} else {
			// The speed fraction is (x - min) / (max - min); Lerp clamps it to 0..1. With min 10 and
			// max 30, a speed of 25 gives 0.75.
			float orthographicSizeTarget = Mathf.Lerp(slowZoom, fastZoom, (playerController.GetVelocity().x - speedLimitMinForZoom)/(speedLimitMaxForZoom - speedLimitMinForZoom));
			camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, orthographicSizeTarget, Time.fixedDeltaTime * cameraZoomSpeed);
			Vector3 previousPosition = transform.position; 
			if(playerController != null){
				bool pcWasGrounded = playerController.WasGrounded() || playerController.byProxy;
				
				// We sync it with the character's y position only when it is grounded
				bool tooLow = camera.WorldToViewportPoint(playerController.GetPosition()).y < lowerScreenThreshold;
				if(alwaysGrounded || pcWasGrounded || tooLow ){
					
					// Then we sync it up as much as it is allowed
					// When the pc is not grounded, the camera remains cornstant and the target
					// moves closer in height
					float difference = targetTransform.position.y - targetY;
					
					// y Threshold, only lets it move when it breaks this threshold
					if(Mathf.Abs(difference) > yDistanceThreshold){
						// Moves targetY just far enough that the target sits on the edge of the
						// band. With a threshold of 1, a difference of 3 moves targetY by 2 and a
						// difference of -3 moves it by -2.
						targetY = targetY + difference - (Mathf.Sign(difference) * yDistanceThreshold);
					} 
				}
				
				// Clamp the position within the limits of the level
				float finalY = Mathf.Clamp(targetY+offset.y, playerController.GetCurrentModule().GetMinYPosition() + minOffset, playerController.GetCurrentModule().GetMaxYPosition() + maxOffset);
				
				// Restrict the target speed
				smoothDampTargetY = Mathf.MoveTowards(smoothDampTargetY, finalY, targetMaxSpeed * Time.fixedDeltaTime);
				
				// Time to interpolate if we are too far away from the actual position
				currentY = Mathf.SmoothDamp(currentY, smoothDampTargetY, ref yVelocity, interpolationTargetTime, interpolationMaxSpeed);
				
				transform.position = new Vector3(targetTransform.position.x + offset.x, currentY, offset.z) + shakeOffset;
			} else {
				transform.position = new Vector3(targetTransform.position.x, targetTransform.position.y, 0f) + offset + shakeOffset;
			}
			
			// Per second, as the drift above uses it.
			velocity = (transform.position - previousPosition) / Time.fixedDeltaTime;
		}
	}
	
	public void SetOffset(Vector2 offset, bool setX, bool setY){
		Vector3 newOffset = this.offset;
		if(setX)
			newOffset.x = offset.x;
		
		if(setY)
			newOffset.y = offset.y;
		
		// Stops the running offset change by its string name, so only one change is active; the
		// string start below is what makes the name stop work.
		StopCoroutine("ChangeOffsetRoutine");
		StartCoroutine("ChangeOffsetRoutine", newOffset);
	}
	
	public void ResetOffset(bool resetX, bool resetY){
		Vector3 newOffset = this.offset;
		if(resetX)
			newOffset.x = initialOffset.x;
		
		if(resetY)
			newOffset.y = initialOffset.y;
		
		StopCoroutine("ChangeOffsetRoutine");
		StartCoroutine("ChangeOffsetRoutine", newOffset);
	}
	
	public void ShakeCam(CameraShake shake){
		ShakeCam(shake.power, shake.speed, shake.drag, shake.buildupDuration);
	}
	
	// Start the shake camera
	public void ShakeCam(Vector2 power, float speed, float drag, float buildupTime){
		StartCoroutine(ShakeRoutine(power, speed, drag, buildupTime));
	}
	
	// Make the shake camera to stop progressively
	public void StopShake(){
		shaking = false;
	}
	
	// Shake the camera with simulating a drag effect
	IEnumerator ShakeRoutine(Vector2 power, float speed, float drag, float buildupTime){
		
		// We already have a shaking routine working
		// we set the final power la limit that one
		// and leave the routine to handle it
		if(shaking){
			shakePower.x = Mathf.Max(power.x, shakePower.x);
			shakePower.y = Mathf.Max(power.y, shakePower.y);

			yield break;
		}
		
		Vector2 initialShakePower = shakePower;	
		
		shaking = true;
		float timer = 0f;
		while(timer < 1f && shaking){ 
			// Uses RealTime, so the shake keeps time with a paused or scaled game clock. A
			// buildupTime of 0 makes the timer infinite at once and ends the ramp in one frame.
			timer += RealTime.deltaTime/buildupTime;
			// A stronger shake asked for meanwhile raised shakePower; it becomes the target.
			power = Vector2.Max(power, shakePower);
			shakePower = Vector2.Lerp(initialShakePower, power, timer);
			shakeOffset = Mathf.Sin(RealTime.time * speed) * shakePower;
			yield return 0;
		}
		
		shakePower = power;
		while(shakePower.magnitude > minShakeThreshold && shaking){
			// Drag is the share of power kept per second; it must be below 1 or the loop runs
			// until StopShake.
			shakePower *= Mathf.Pow(drag, RealTime.deltaTime);
			shakeOffset = Mathf.Sin(RealTime.time * speed) * shakePower;
			yield return 0;
		}
		
		// The camera goes back to its place.
		shakeOffset = Vector3.zero;
		shakePower = Vector2.zero;
		
		shaking = false;
	}
            
	IEnumerator ChangeOffsetRoutine(Vector3 newOffset){
		float lerpValue = 0f;
		while(lerpValue < 1f){
			lerpValue += Time.deltaTime/changeOffsetTime;
			// Lerps from the current offset each frame, so it closes in faster than linear and
			// reaches newOffset when lerpValue hits 1, after about changeOffsetTime seconds.
			offset = Vector3.Lerp(offset, newOffset, lerpValue);
			yield return null;
		}
	}
	
	public void SetAlwaysGrounded(bool state){
		alwaysGrounded = state;
	}
	
	// Empty the background
	public void ClearBackground(){
		foreach(ParallaxLayer backg in GetComponentsInChildren<ParallaxLayer>()){
			Destroy(backg.gameObject);
		}
	}
	
	// Fill the Background in case that is necessary (for Limit level)
	public void AddBackground(Transform newBackground){
		foreach(ParallaxLayer backg in newBackground.GetComponentsInChildren<ParallaxLayer>()){
			backg.AttachToCamera();
			// Reparented under the camera and moved to its x and y, keeping the z depth of the
			// source.
			backg.transform.parent = transform;
			backg.transform.position = new Vector3(transform.position.x, transform.position.y, newBackground.position.z);
		}
		
		// We don't need the object any longer, 
		// the camera has taken ownership of it
		Destroy(newBackground.gameObject);
	}
	
	// There has been a camera switch, we need to refocus on the target
	public void FocusCharacter(){
		// Jumps both smoothing stages straight to the target height so the camera does not glide
		// in after a switch.
		currentY = smoothDampTargetY = targetTransform.position.y;
	}
}
