/*
 * Disables player jumping while a collider carrying a CartObstacleHandler is inside this trigger
 * and re-enables it when that collider exits.
 */
using Fabric;
using UnityEngine;

public class NoInputZone : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.GetComponent<CartObstacleHandler>())
		{
			PlayerController.Instance.canJump = false;
		}
	}
	private void OnTriggerExit2D(Collider2D other)
	{
		if (other.GetComponent<CartObstacleHandler>())
		{
			PlayerController.Instance.canJump = true;
		}
	}
}
