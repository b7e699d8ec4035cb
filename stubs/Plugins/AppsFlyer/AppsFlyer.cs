// Stand-in for the AppsFlyer SDK: tracked events are kept in a list, nothing is sent.
using System.Collections.Generic;

public static class AppsFlyer
{
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static void trackRichEvent(string name, Dictionary<string, string> values) { Events.Add(new KeyValuePair<string, Dictionary<string, string>>(name, values)); }
}
