// Stand-in for the Unity engine: AndroidJavaObject and AndroidJavaClass, with no Java runtime behind them; they log each call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private static readonly List<string> s_CallLog = new List<string>();
		private readonly string m_Path;

		// Every call, field read and construction, in order, e.g. "com.example.Cls.currentActivity.getSystemService(vibrator)".
		public static IReadOnlyList<string> CallLog
		{
			get { return s_CallLog; }
		}

		public AndroidJavaObject(string className, params object[] args)
		{
			m_Path = "new " + className + "(" + Join(args) + ")";
			s_CallLog.Add(m_Path);
		}

		protected AndroidJavaObject(string path, bool logged)
		{
			m_Path = path;
			if (logged) s_CallLog.Add(path);
		}

		public void Call(string methodName, params object[] args)
		{
			s_CallLog.Add(m_Path + "." + methodName + "(" + Join(args) + ")");
		}

		// There is no Java side: an object result is a new stand-in for it, any other result is its default.
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			string path = m_Path + "." + methodName + "(" + Join(args) + ")";
			s_CallLog.Add(path);
			return Result<ReturnType>(path);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			string path = m_Path + "." + fieldName;
			s_CallLog.Add(path);
			return Result<FieldType>(path);
		}

		public void Dispose()
		{
		}

		public override string ToString()
		{
			return m_Path;
		}

		private static T Result<T>(string path)
		{
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
			{
				return (T)(object)new AndroidJavaObject(path, false);
			}
			return default(T);
		}

		private static string Join(object[] args)
		{
			if (args == null || args.Length == 0) return "";
			string[] parts = new string[args.Length];
			for (int i = 0; i < args.Length; i++) parts[i] = args[i] == null ? "null" : Convert.ToString(args[i], System.Globalization.CultureInfo.InvariantCulture);
			return string.Join(", ", parts);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, false)
		{
		}
	}
}
