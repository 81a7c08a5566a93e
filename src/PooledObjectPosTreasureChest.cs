/*
 * Spawn point for a treasure chest. With a spline set, the chest is placed on the spline at the
 * parameter closest to this spawn point (found once) and set non-flying. Without one, it keeps the
 * spawn point's transform and is set flying.
 */
using UnityEngine;

public class PooledObjectPosTreasureChest : PooledObjectPosition {
	[SerializeField] ModuleSpline spline;

	
	bool positioned = false;
	float overrideStartPosition = 1.0f;
	
	public override void Activate()
	{
		base.Activate();
		
		if(!positioned)
		{
			if(spline != null)
				overrideStartPosition = spline.GetSpline().GetClosestPointParam(transform.position, 5, 0.0f, 1.0f, 0.01f);

			positioned = true;
		}
		
		ObstacleTreasureChest chest = pooledObject.GetComponentInChildren<ObstacleTreasureChest>();
		if(spline != null)
		{
			pooledObject.transform.position = spline.GetSpline().GetPositionOnSpline(overrideStartPosition);
			pooledObject.transform.rotation = spline.GetSpline().GetOrientationOnSpline(overrideStartPosition);
			// After taking the spline's orientation, the chest is turned a quarter turn about its
			// own up axis.
			pooledObject.transform.Rotate(Vector3.up*-90.0f, Space.Self);
			chest.SetFlyingState(false);
		} else {
			chest.SetFlyingState(true);
		}
	}
}
