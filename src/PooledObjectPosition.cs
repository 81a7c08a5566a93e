/*
 * Spawn marker that looks up, in Awake, the pool named like its own GameObject. Activate takes an
 * object from that pool and copies the marker's position and rotation onto it. Deactivate returns
 * the object and forgets it.
 */
using UnityEngine;

public class PooledObjectPosition : MonoBehaviour {
	protected PoolBase pool;
	protected Transform ownTransform;
	
	public PooledBase pooledObject { get; protected set; }

	protected void Awake()
	{
		ownTransform = transform;
		// Needs a PoolManager child with exactly this GameObject's name; otherwise pool stays null
		// and Activate only logs a warning.
		pool = PoolManager.instance.GetPool(gameObject.name);
	}

	public virtual void Activate()
	{
		if(pool != null)
		{
			pooledObject = pool.GetPooledObject();
			if(pooledObject != null)
			{
				pooledObject.Activate();
				pooledObject.transform.position = ownTransform.position;
				pooledObject.transform.rotation = ownTransform.rotation;
			}
		}
		else
		{
			Debug.LogWarning(gameObject.name + " is missing pool!");
		}
	}

	public virtual void Deactivate()
	{
		if(pooledObject != null)
		{
			pooledObject.Deactivate();
		}

		pooledObject = null;
	}
}
