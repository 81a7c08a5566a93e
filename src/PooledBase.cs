using UnityEngine;

/// <summary>
/// Base for pooled copies; it remembers the spawn transform so that Deactivate can put the copy
/// back there.
/// </summary>
public class PooledBase : MonoBehaviour {
	protected bool isActive = false;

	Vector3 initialPosition;
	Quaternion initialRotation;

	void Awake()
	{
		initialPosition = transform.position;
		initialRotation = transform.rotation;
	}

	void Start()
	{
		// Hidden on its first frame so a fresh copy stays unused until a pool activates it; one
		// handed out before then stays.
		gameObject.SetActive(isActive);
	}

	public bool IsActive()
	{
		return isActive;
	}
	
	public virtual void Activate()
	{
		gameObject.SetActive(true);
		isActive = true;
	}
	
	
	public virtual void Deactivate()
	{
		// The flag is cleared before the object is hidden so the pool sees the slot as free.
		isActive = false;
		
		transform.position = initialPosition;
		transform.rotation = initialRotation;
		
		gameObject.SetActive(false);
	}
}
