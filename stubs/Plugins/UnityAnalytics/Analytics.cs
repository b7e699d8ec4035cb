// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): custom events and the user's birth year go nowhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string name, IDictionary<string, object> data) { }
		public static void SetUserBirthYear(int year) { }
	}
}
