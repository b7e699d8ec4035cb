/*
 * Market element categories, valued 0 to 3 in declaration order.
 */
using UnityEngine;

public enum MarketElementType
{
	RESOURCES, 
	PIECES, 
	ARTIFACTS, 
	PILOTS, 
}
