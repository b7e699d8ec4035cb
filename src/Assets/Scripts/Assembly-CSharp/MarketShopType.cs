/*
 * Market shop kinds; ROOKIE, with value 0, is the only member.
 */
using UnityEngine;

public enum MarketShopType
{ 
	ROOKIE
}
