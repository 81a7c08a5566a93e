using UnityEngine;

/// <summary>
/// One camera shake as set in the inspector, passed whole to CartCamera.ShakeCam.
/// </summary>
[System.Serializable]
public class CameraShake
{
	public Vector2 power;
	public float speed;
	// Share of the power kept per second once built up; below 1 or the shake never fades.
	public float drag;
	public float buildupDuration;
}
