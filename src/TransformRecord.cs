/*
 * Keeps a ring buffer of the last frameBuffer poses of this object. Awake fills it with the
 * starting pose, and then one slot is overwritten per frame in the chosen update phase while the
 * game is playing. GetOffsetData walks backward from the newest slot, subtracting segment lengths
 * until the requested distance falls inside one segment, and interpolates there.
 */
using UnityEngine;

/// <summary>
/// Saves the current transform position and rotation. Call the GetOffsetData method to recieve back transform data at a designated Vector3 distance.
/// </summary>
public class TransformRecord : MonoBehaviour
{
	public RecordUpdate recordUpdate = RecordUpdate.FixedUpdate;

	[SerializeField]
	private int frameBuffer = 1000;
	private TransformData[] transformData;
	private int currentFrame = 0;

	private Transform ownTransform;
	
	private void Awake()
	{
		ownTransform = transform;
		// Prefilling with the start pose means early lookups meet zero-length segments at the real
		// position, not default poses at the origin.
		transformData = new TransformData[frameBuffer];
		for(int i = 0; i < transformData.Length; ++i)
		{
			transformData[i] = new TransformData(ownTransform.position, ownTransform.rotation);
		}
	}
	
	private void Update()
	{
        if (!GameManager.instance.Playing)
        {
            return;
        }
		if(recordUpdate == RecordUpdate.Update)
		{
			Record();
		}
	}

	private void LateUpdate()
	{
        if (!GameManager.instance.Playing)
        {
            return;
        }
		if(recordUpdate == RecordUpdate.LateUpdate)
		{
			Record();
		}
	}

	private void FixedUpdate()
	{
        if (!GameManager.instance.Playing)
        {
            return;
        }
		if(recordUpdate == RecordUpdate.FixedUpdate)
		{
			Record();
		}
	}

	private void Record()
	{
		// Frames in which no time passed are skipped, so they do not add duplicate poses to the
		// buffer.
		if(Time.deltaTime <= 0) return;
		currentFrame++;
		if(currentFrame >= frameBuffer)
		{
			currentFrame = 0;
		}
		transformData[currentFrame] = new TransformData(ownTransform.position, ownTransform.rotation);
	}

	public TransformData GetOffsetData(float distanceOffset)
	{
		Vector3 position = Vector3.zero;
		Quaternion rotation = Quaternion.identity;

		float currentDistanceOffset = distanceOffset;
		int iterator = currentFrame;
		int iterations = 0;
		float currentSegmentDistance = Vector3.Distance(transformData[GetWrappedInt(iterator)].position, transformData[GetWrappedInt(iterator - 1)].position);
		// For example, an offset of 1 against newest segments of 0.4 and 0.5 subtracts both,
		// leaving 0.1 inside the third; the loop gives up after frameBuffer steps if the whole
		// buffer is shorter than the offset.
		while(currentDistanceOffset > currentSegmentDistance && iterations < frameBuffer)
		{
			iterator--;
			if(iterator < 0)
			{
				iterator = frameBuffer - 1;
			}
			iterations++;
			currentDistanceOffset -= currentSegmentDistance;
			// Reads the new step's length, which the next test and the interpolation use.
			currentSegmentDistance = Vector3.Distance(transformData[GetWrappedInt(iterator)].position, transformData[GetWrappedInt(iterator - 1)].position);
		}
		// The factor runs from the newer pose toward the older one and Lerp clamps it at 1;
		// zero-length segments, as for a still object, take the newer pose directly instead of
		// dividing by zero.
		if(currentSegmentDistance > 0)
		{
			position = Vector3.Lerp(transformData[GetWrappedInt(iterator)].position, transformData[GetWrappedInt(iterator - 1)].position, currentDistanceOffset / currentSegmentDistance);
			rotation = Quaternion.Lerp(transformData[GetWrappedInt(iterator)].rotation, transformData[GetWrappedInt(iterator - 1)].rotation, currentDistanceOffset / currentSegmentDistance);
		}
		else
		{
			position = transformData[GetWrappedInt(iterator)].position;
			rotation = transformData[GetWrappedInt(iterator)].rotation;
		}
		return new TransformData(position, rotation);
	}

	/// <summary>
	/// Wraps only one step past either end, mapping -1 to frameBuffer-1 and frameBuffer to 0, which
	/// is enough for the index-minus-one lookups above.
	/// </summary>
	private int GetWrappedInt(int i)
	{
		if(i < 0)
		{
			return frameBuffer - 1;
		}
		if(i >= frameBuffer)
		{
			return 0;
		}
		return i;
	}
}
