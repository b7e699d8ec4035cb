// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): custom events and the user's birth year are kept, nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();
		public static int UserBirthYear;

		public static void CustomEvent(string name, IDictionary<string, object> data) { Events.Add(new KeyValuePair<string, IDictionary<string, object>>(name, data)); }
		public static void SetUserBirthYear(int year) { UserBirthYear = year; }
	}
}
