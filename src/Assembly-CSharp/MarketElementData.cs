/*
 * Parses one market pack from JSON. costs always holds "b", "c", "t" and "u", so absent keys still
 * appear, as whatever AsInt yields. Any key with one of those letters followed by an underscore is
 * added as an extra cost, and "showroom_" keys go to showRooms as strings.
 */
using System;
using System.Collections.Generic;

public class MarketElementData
{
	public MarketShopType marketShopType;

	public MarketElementType elementType;

	public string packId;

	public int order;

	public ObmelorDictionary<string, int> costs;

	public ObmelorDictionary<string, string> showRooms;

	public MarketElementData(MarketShopType aMarketShopType, string aPackId, SimpleJSON.JSONClass obj)
	{
		this.packId = aPackId;
		this.elementType = MarketShop.GetMarketElementTypeByName(obj["type"].Value);
		this.marketShopType = aMarketShopType;
		this.costs = new ObmelorDictionary<string, int>
		{
			{
				"b",
				obj["b"].AsInt
			},
			{
				"c",
				obj["c"].AsInt
			},
			{
				"t",
				obj["t"].AsInt
			},
			{
				"u",
				obj["u"].AsInt
			}
		};
		this.order = obj["order"].AsInt;
		this.showRooms = new ObmelorDictionary<string, string>();
		foreach (KeyValuePair<string, SimpleJSON.JSONNode> keyValuePair in obj)
		{
			// Plain keys such as "b" lack the underscore, so this loop never overwrites them. A
			// key like "c_2" with value 50 adds costs["c_2"] = 50.
			if (keyValuePair.Key.StartsWith("b_") || keyValuePair.Key.StartsWith("c_") || keyValuePair.Key.StartsWith("t_") || keyValuePair.Key.StartsWith("u_"))
			{
				this.costs[keyValuePair.Key] = keyValuePair.Value.AsInt;
			}
			else if (keyValuePair.Key.StartsWith("showroom_"))
			{
				this.showRooms[keyValuePair.Key] = keyValuePair.Value.Value;
			}
		}
	}
}
