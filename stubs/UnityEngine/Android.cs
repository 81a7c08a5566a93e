// Stand-in for UnityEngine's Android bridge (the Unity engine and an Android device are not on these
// machines): AndroidJavaObject, AndroidJavaClass and AndroidJNI print the calls made to the device and
// answer with objects of their own kind; no exception is ever pending.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			Console.WriteLine("Android: new " + className + "(" + string.Join(", ", args) + ")");
		}

		public void Call(string methodName, params object[] args)
		{
			Console.WriteLine("Android: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Call(methodName, args);
			return Answer<ReturnType>(className + "." + methodName);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			Console.WriteLine("Android: " + className + "." + fieldName);
			return Answer<FieldType>(className + "." + fieldName);
		}

		static T Answer<T>(string what)
		{
			if (typeof(T) == typeof(string))
			{
				return (T)(object)what;
			}
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(what);
			}
			return default(T);
		}

		public void Dispose()
		{
		}

		public override string ToString()
		{
			return className;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public static class AndroidJNI
	{
		public static IntPtr ExceptionOccurred()
		{
			return IntPtr.Zero;
		}

		public static void ExceptionDescribe()
		{
		}

		public static void ExceptionClear()
		{
		}
	}
}
