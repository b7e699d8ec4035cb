/*
 * Offer trigger kinds, valued 0 to 4 in declaration order.
 */
using UnityEngine;

public enum OfferTypes
{
	LAST_PART, 
	TITAN_COMPLETED, 
	PLAYER_LEVEL_UP,
	DOLLARS_SPENT,
	TITAN_CLAIM,
}
