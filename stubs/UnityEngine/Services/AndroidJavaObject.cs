// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine replacement, services):
// there is no Android here, so no Java object is reached: construction succeeds and every value asked for is
// default(T), which is how the callers see an absent plug-in.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
