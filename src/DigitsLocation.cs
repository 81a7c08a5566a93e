/// <summary>
/// Two values, Prefix (0) and Postfix (1), for where digits go.
/// </summary>
public enum DigitsLocation
{
	Prefix = 0,
	Postfix = 1,
}
