using System.Reflection;

// The editor's part: sets a serialized field the scene file would hold, private ones ([SerializeField]) too.
public static class Inspector
{
	public static void Set(object target, string field, object value)
	{
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
		throw new System.MissingFieldException(target.GetType().Name, field);
	}
}
