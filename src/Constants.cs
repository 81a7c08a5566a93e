/*
 * Shared constants: a retry count and a point 1000 units above the origin.
 */
using UnityEngine;

public class Constants 
{
	public const int RETRIES = 1000;
	public static Vector3 AWAY = Vector3.up * 1000;
}
