/// <summary>
/// Names a Unity update loop, or None (0) for no loop.
/// </summary>
public enum RecordUpdate
{
	None = 0,
	FixedUpdate = 1,
	Update = 2,
	LateUpdate = 3,
}
