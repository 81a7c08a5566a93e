using UnityEngine;

/// <summary>
/// Hosts the coroutines that Delayer starts; it has no members of its own.
/// </summary>
public class NestedDelayer : MonoBehaviour
{
}
