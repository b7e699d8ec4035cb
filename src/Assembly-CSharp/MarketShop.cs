/*
 * Market shop configuration and lookups. The constructor parses every element keyed by its integer
 * id. The static helpers map shop and pack names to enums and choose which showroom is active. The
 * showroom rotates weekly using a timestamp offset by four days, cycling through numShowrooms.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarketShop
{
	private const double kSecondsInWeek = 604800.0;

	private const double kFourDaysSeconds = 345600.0;

	public MarketShopType shopType;

	public ObmelorDictionary<int, MarketElementData> data;

	public int time;

	public int mainBase;

	public int numShowrooms;

	public MarketShop(MarketShopType aShopType, SimpleJSON.JSONClass shopData, SimpleJSON.JSONClass elementsData)
	{
		this.time = shopData["time"].AsInt;
		// mainBase is always 1; it is not read from shopData.
		this.mainBase = 1;
		this.numShowrooms = shopData["showrooms_max"].AsInt;
		this.shopType = aShopType;
		this.data = new ObmelorDictionary<int, MarketElementData>();
		foreach (KeyValuePair<string, SimpleJSON.JSONNode> keyValuePair in elementsData)
		{
			// Keys must be integer strings, since int.Parse throws otherwise. The original string
			// key is kept as packId.
			this.data[int.Parse(keyValuePair.Key)] = new MarketElementData(aShopType, keyValuePair.Key, keyValuePair.Value.AsObject);
		}
	}

	public static MarketShopType GetMarketShopTypeByName(string shop)
	{
		if (shop != null)
		{
			if (shop == "rookie")
			{
				return MarketShopType.ROOKIE;
			}
		}
		// Every name, including null, maps to ROOKIE.
		return MarketShopType.ROOKIE;
	}

	public static MarketElementType GetMarketElementTypeByName(string pack)
	{
		switch (pack)
		{
		case "artifacts":
			return MarketElementType.ARTIFACTS;
		case "pieces":
			return MarketElementType.PIECES;
		default:
			if (pack != null)
			{
				if (pack == "pilot_cards")
				{
					return MarketElementType.PILOTS;
				}
				if (pack == "resources")
				{
					return MarketElementType.RESOURCES;
				}
			}
			// Unknown or null names log an error and fall back to RESOURCES.
			UnityEngine.Debug.LogError("Not found " + pack);
			return MarketElementType.RESOURCES;
		}
	}

	public static int GetCurrentShowRoom(MarketShopType shopType)
	{
		MarketShop marketShop = GameDataManager.Instance.marketData[shopType];
		// Week index after a four-day shift: at timestamp 1,000,000 this is floor(1,345,600 /
		// 604,800) = 2. With 3 showrooms, 2 % 3 + 1 = 3.
		int num = Mathf.FloorToInt((float)((Utils.GetTimestampDouble() + 345600.0) / 604800.0));
		// numShowrooms must be positive because it is the modulus. The result ranges from 1 to
		// numShowrooms.
		return num % marketShop.numShowrooms + 1;
	}
}
