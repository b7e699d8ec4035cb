/*
 * Converts a battle-map XML document to a JSON string. XML_ToJSON_BattleMap makes one JSON array
 * per child of the root element, keyed by that child's name. ToJSON turns each element's
 * attributes into string fields and its child elements, recursively, into nested objects.
 */
using System.Xml;
using SimpleJSON;

public static class XML_ToJSONTools
{
	// <scenario><grid><tile x="" z="" id=""/>...</grid><slots>...</slots><obstacles>...</obstacles></scenario>
	// becomes {"grid":[{"x":..,"z":..,"id":..}],...}; child elements of an item become objects ("rot", "scale").
	public static string XML_ToJSON_BattleMap(string xml)
	{
		XmlDocument doc = new XmlDocument();
		// With no resolver, external DTDs and entities are not fetched while parsing.
		doc.XmlResolver = null;
		doc.LoadXml(xml);
		JSONClass map = new JSONClass();
		foreach (XmlNode list in doc.DocumentElement.ChildNodes)
		{
			JSONArray items = new JSONArray();
			foreach (XmlNode item in list.ChildNodes)
			{
				if (item is XmlElement) items.Add(ToJSON(item));
			}
			// If two lists share an element name, the later one overwrites the earlier.
			map[list.Name] = items;
		}
		return map.ToString();
	}

	static JSONClass ToJSON(XmlNode node)
	{
		JSONClass obj = new JSONClass();
		foreach (XmlAttribute a in node.Attributes) obj[a.Name] = a.Value;
		foreach (XmlNode child in node.ChildNodes)
		{
			// Only element children count, so text and comments are dropped; a repeated child name
			// keeps the last one.
			if (child is XmlElement) obj[child.Name] = ToJSON(child);
		}
		return obj;
	}
}
