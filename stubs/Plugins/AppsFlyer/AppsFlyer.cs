// Stand-in for the AppsFlyer SDK: tracked events go nowhere.
using System.Collections.Generic;

public static class AppsFlyer
{
	public static void trackRichEvent(string name, Dictionary<string, string> values) { }
}
