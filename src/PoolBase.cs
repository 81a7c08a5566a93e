/*
 * Keeps a fixed-size array of prefab copies, all made in Awake, each placed out of the way and
 * parented to this object. GetPooledObject scans for the first inactive copy, activates it and
 * returns it. Release only deactivates a copy. No new copies are made later, so when every copy is
 * active the getter logs a warning and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolBase : MonoBehaviour {
	[SerializeField] PooledBase pooledObjectPrefab;
	PooledBase[] pooledObjects;
	
	[SerializeField] int poolSize = 10;
	
	void Awake () {
		pooledObjects = new PooledBase[poolSize];
		for(int i = 0; i < poolSize; i++)
		{
			// Copy i starts at (i, -150, 0), so copy 3 sits at (3, -150, 0). Its name is then set
			// to the prefab's name, which drops Unity's "(Clone)" suffix.
			pooledObjects[i] = (Instantiate(pooledObjectPrefab.gameObject, Vector3.up*-150f+Vector3.right*i, Quaternion.identity) as GameObject).GetComponent<PooledBase>();
			pooledObjects[i].transform.parent = transform;
			pooledObjects[i].name = pooledObjectPrefab.name;
		}
	}

	public PooledBase GetPooledObject()
	{
		for(int i = 0; i < pooledObjects.Length; i++)
		{
			if(pooledObjects[i].IsActive() == false)
			{
				pooledObjects[i].Activate();
				return pooledObjects[i];
			}
		}
		
		Debug.LogWarning("Warning! Pool size too small!", this);
		return null;
	}
	
	public void ReleasePooledObject(PooledBase pooledObject)
	{
		pooledObject.Deactivate();
	}
	
	
	public PooledBase[] ActiveObstacles
	{
		get
		{
			List<PooledBase> activeObstacles = new List<PooledBase>();
			foreach(PooledBase pooledObject in pooledObjects)
			{
				// Only PooledObstacle copies whose Obstacle reports IsActive are collected; every
				// other pooled type is skipped.
				if(pooledObject is PooledObstacle && (pooledObject as PooledObstacle).Obstacle.IsActive)
					activeObstacles.Add(pooledObject);
			}
			
			return activeObstacles.ToArray();
		}
	}
}
