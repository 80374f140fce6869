// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;

namespace UnityEngine {
	/// <summary>A Java object on Android; there is no Java here, so calls do nothing and return default values.</summary>
	public class AndroidJavaObject : IDisposable {
		public AndroidJavaObject(string className, params object[] args) {
		}

		public void Call(string methodName, params object[] args) {
		}

		public T Call<T>(string methodName, params object[] args) { return default(T); }

		public void CallStatic(string methodName, params object[] args) {
		}

		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }

		public T Get<T>(string fieldName) { return default(T); }

		public T GetStatic<T>(string fieldName) { return default(T); }

		public void Dispose() {
		}
	}

	/// <summary>A Java class on Android; see AndroidJavaObject.</summary>
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}
	}

	/// <summary>A C# object standing for a Java interface; nothing calls it here.</summary>
	public class AndroidJavaProxy {
		public AndroidJavaProxy(string javaInterface) {
		}
	}
}
