/*
 * Spawn point that places a pooled obstacle through the base class, then moves it onto a spline
 * and passes it speed and activation-distance overrides. The spline parameter nearest this spawn
 * point is found on the first Activate and reused after that.
 */
using UnityEngine;

public class PooledObjectPosMovingObstacle : PooledObjectPosition {
	[SerializeField] ModuleSpline spline;
	
	bool positioned = false;
	[SerializeField] float overrideActivationDistance = -1000.0f;
	[SerializeField] float overrideMovementSpeed = -1000.0f;

	[SerializeField] bool doOverrideStartPosition = true;
	float overrideStartPosition = 1.0f;

	public override void Activate()
	{
		base.Activate();
		
		if(!positioned)
		{
			// Searches parameters 0 to 1 for the point closest to this transform; the result is
			// cached for every later activation.
			overrideStartPosition = spline.GetSpline().GetClosestPointParam(transform.position, 5, 0.0f, 1.0f, 0.01f);
			positioned = true;
		}

		ObstacleSplineMovement obstacle = pooledObject.GetComponent<ObstacleSplineMovement>();
		obstacle.SetOverrideSettings(overrideMovementSpeed, overrideActivationDistance);
		if(doOverrideStartPosition)
		{
			// The obstacle's spline time and its transform both come from the same parameter,
			// replacing the position the base class copied from the spawn point.
			obstacle.SetPassedTime(overrideStartPosition);

			obstacle.transform.position = spline.GetSpline().GetPositionOnSpline(overrideStartPosition);
			obstacle.transform.rotation = spline.GetSpline().GetOrientationOnSpline(overrideStartPosition);
		}
		obstacle.targetSpline = spline;
	}
}
