/*
 * Holds two inspector flags, both on by default, and no behaviour.
 */
using UnityEngine;

public class DebugFindMessages : MonoBehaviour
{
	[SerializeField] bool onEnable = true;
	[SerializeField] bool onDisable = true;
}
