// Part of the Unity engine stand-in: a Java class on the device.
using System;

namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject, IDisposable
	{
		public AndroidJavaClass(string className)
		{
		}

		public void Dispose()
		{
		}
	}
}
