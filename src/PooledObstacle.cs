/*
 * Pooled object that, after the base class changes the GameObject's state, also activates or
 * deactivates the first ObstacleBase on itself or its children.
 */
using UnityEngine;

public class PooledObstacle : PooledBase {
	ObstacleBase obstacle;
	public ObstacleBase Obstacle { get { return obstacle; } }
	
	void Awake()
	{
		obstacle = GetComponentInChildren<ObstacleBase>();
	}

	public override void Activate()
	{
		base.Activate();
		
		obstacle.Activate();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		
		obstacle.Deactivate();
	}
}
