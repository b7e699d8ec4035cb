// Stand-in for the Unity engine's AndroidJavaClass (a Java class seen from C#): no Java VM here, so statics read as default.
using System;

namespace UnityEngine
{
	public class AndroidJavaClass : IDisposable
	{
		public AndroidJavaClass(string className) { }
		public T GetStatic<T>(string fieldName) => default;
		public void Dispose() { }
	}
}
