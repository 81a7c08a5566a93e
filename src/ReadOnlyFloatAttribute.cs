/*
 * Carries no data; it only marks a field with this attribute type.
 */
using UnityEngine;

public class ReadOnlyFloatAttribute : PropertyAttribute
{
    public ReadOnlyFloatAttribute() { }
}
