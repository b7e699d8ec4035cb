/*
 * Stores a market shop type on a GameObject for other scripts to read.
 */
using UnityEngine;

public class ToggleShopData : MonoBehaviour {

    public MarketShopType shopType;
}
