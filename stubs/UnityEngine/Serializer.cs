// Part of the stand-in for the Unity engine (not on these machines): which fields Unity serializes
// (public or [SerializeField], not static, readonly, const or [NonSerialized], of a serializable type),
// the values its serializer gives null ones, and the copies Instantiate makes of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serializer
	{
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

		static bool IsSerializableType(Type t)
		{
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsElementType(t.GetGenericArguments()[0]);
			}
			return IsElementType(t);
		}

		static bool IsElementType(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Namespace == "UnityEngine") || IsSerializableClass(t) || (t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false));
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
		}

		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (fields.TryGetValue(type, out found))
			{
				return found;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType))
					{
						list.Add(f);
					}
				}
			}
			found = list.ToArray();
			fields[type] = found;
			return found;
		}

		// As Unity's serializer makes one: through the parameterless constructor, else without a constructor.
		static object New(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(t, true);
			}
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// Null serialized fields get "", empty arrays and lists, and new [Serializable] instances.
		internal static void ApplyDefaults(object target, int depth = 0)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				object value = f.GetValue(target);
				Type t = f.FieldType;
				if (value == null)
				{
					if (t == typeof(string))
					{
						value = "";
					}
					else if (t.IsArray)
					{
						value = Array.CreateInstance(t.GetElementType(), 0);
					}
					else if (t.IsGenericType || (IsSerializableClass(t) && depth < MaxDepth))
					{
						value = New(t);
					}
					f.SetValue(target, value);
				}
				if (value != null && IsSerializableClass(t) && depth < MaxDepth)
				{
					ApplyDefaults(value, depth + 1);
				}
			}
		}

		// A copy for Instantiate: engine objects inside the copied tree become their copies, others are
		// kept; arrays, lists and [Serializable] instances are copied.
		internal static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
			{
				return value;
			}
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(Copy(source.GetValue(i), map), i);
				}
				return copy;
			}
			if (value is IList && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
				{
					copy.Add(Copy(item, map));
				}
				return copy;
			}
			if (IsSerializableClass(t) || (t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false)))
			{
				object copy = t.IsValueType ? value : New(t);
				foreach (FieldInfo f in Fields(t))
				{
					f.SetValue(copy, Copy(f.GetValue(value), map));
				}
				return copy;
			}
			return value;
		}
	}
}
