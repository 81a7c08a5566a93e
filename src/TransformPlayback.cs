/*
 * Makes this object follow a TransformRecord target at a distance behind it. In the same update
 * phase the target records in, it asks for the pose distanceOffset units back along the recorded
 * path and copies the position and/or rotation onto itself. Nothing moves while GameManager
 * reports the game is not playing.
 */
using UnityEngine;

/// <summary>
/// Moves to the given transform data recieved from the TransformRecord component.
/// </summary>
public class TransformPlayback : MonoBehaviour
{
	[SerializeField]
	private TransformRecord target;
	private Transform ownTransform;

	[SerializeField]
	private bool setPosition = true;
	[SerializeField]
	private bool setRotation = true;
	[SerializeField]
	private float distanceOffset = 1;
	
	private void Awake()
	{
		ownTransform = transform;
	}

	private void Update()
	{
        if (!GameManager.instance.Playing)
        {
            return;
        }
		if(target.recordUpdate == RecordUpdate.Update)
		{
			SetTransformData(target.GetOffsetData(distanceOffset));
		}
	}

	private void LateUpdate()
	{
        if (!GameManager.instance.Playing)
        {
            return;
        }
		if(target.recordUpdate == RecordUpdate.LateUpdate)
		{
			SetTransformData(target.GetOffsetData(distanceOffset));
		}
	}

	private void FixedUpdate()
	{
        if (!GameManager.instance.Playing)
        {
            return;
        }
		if(target.recordUpdate == RecordUpdate.FixedUpdate)
		{
			SetTransformData(target.GetOffsetData(distanceOffset));
		}
	}

	private void SetTransformData(TransformData transformData)
	{
		if(setPosition)
		{
			ownTransform.position = transformData.position;
		}

		if(setRotation)
		{
			ownTransform.rotation = transformData.rotation;
		}
	}
}

/// <summary>
/// Immutable position and rotation pair that TransformRecord stores for each recorded frame and
/// returns from GetOffsetData.
/// </summary>
public struct TransformData
{
	public readonly Vector3 position;
	public readonly Quaternion rotation;

	public TransformData(Vector3 position, Quaternion rotation)
	{
		this.position = position;
		this.rotation = rotation;
	}
}
