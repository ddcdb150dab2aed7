// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject): no Android here. Each object keeps
// what the code sets on it, and startActivity prints the intent it would start.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected string text;
		Dictionary<string, object> values = new Dictionary<string, object>();

		public AndroidJavaObject(string className)
		{
			text = className;
		}

		/// <summary>
		/// setX(v) and putExtra(key, v) keep their value; the object is returned, as Android's builders do.
		/// </summary>
		public T Call<T>(string methodName, params object[] args) where T : AndroidJavaObject
		{
			values[methodName == "putExtra" ? args[0].ToString() : methodName.Substring(3)] = args.Last();
			return (T)this;
		}

		public void Call(string methodName, params object[] args)
		{
			Console.WriteLine(text + "." + methodName + "(" + string.Join(", ", args) + ")");
		}

		public T GetStatic<T>(string fieldName)
		{
			object field = typeof(T) == typeof(string) ? fieldName : new AndroidJavaObject(text + "." + fieldName);
			return (T)field;
		}

		public T CallStatic<T>(string methodName, params object[] args) where T : AndroidJavaObject
		{
			return (T)new AndroidJavaObject(text + "." + methodName + "(" + string.Join(", ", args) + ")");
		}

		public override string ToString()
		{
			return values.Count == 0 ? text : text + " {" + string.Join(", ", values.Select(v => v.Key + ": " + v.Value)) + "}";
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
