/// <summary>
/// String helpers for Logger.
/// </summary>
public static class StringExtensions
{
	public static string Fmt(string format, params object[] args)
	{
		return string.Format(format, args);
	}
}
