/*
 * Singleton that maps each active child PoolBase to its GameObject name and forwards get and
 * release requests to it. On first use, the instance getter creates the manager from the
 * "PoolManager" Resources prefab. A later copy destroys itself in Awake, so only the first
 * registered manager answers lookups.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour {
	static PoolManager mInstance = null;

	Dictionary<string, PoolBase> poolDictionary;

	public static PoolManager instance
	{
		get
		{
			if(mInstance != null)
				return mInstance;
			
			// Instantiate runs the new copy's Awake before it returns, so the instance is
			// registered and its dictionary filled by the time GetComponent is reached.
			mInstance = (Instantiate(Resources.Load("PoolManager"), Vector3.zero, Quaternion.identity) as GameObject).GetComponent<PoolManager>();
			mInstance.gameObject.name = "PoolManager";
			
			return mInstance;
		}
		private set
		{
			mInstance = value;
		}
	}

	void Awake()
	{
		if(mInstance != null)
		{
			Destroy(this.gameObject);
			return;
		}
		
		instance = this;
		
		poolDictionary = new Dictionary<string, PoolBase>();
		// The false argument skips inactive children. Two children with the same name make Add
		// throw.
		foreach(PoolBase pool in GetComponentsInChildren<PoolBase>(false))
		{
			poolDictionary.Add(pool.gameObject.name, pool);
		}
	}
	
	void OnDestroy()
	{
		if(instance == this)
			instance = null;
	}

	public PooledBase GetPooledObject(string objectName)
	{
		if(poolDictionary.ContainsKey(objectName))
			return poolDictionary[objectName].GetPooledObject();
		
		Debug.LogWarning("Warning! Pool missing: " + objectName);
		return null;
	}
	
	public PoolBase GetPool(string poolName)
	{
		if(poolDictionary.ContainsKey(poolName))
			return poolDictionary[poolName];
		
		Debug.LogWarning("Warning! Pool missing: " + poolName);
		return null;
	}
	
	
	public void ReleasePooledObject(PooledBase pooledObject)
	{
		pooledObject.Deactivate();
	}
}
