/*
 * Reads the damage step from config; rewarding sets the player's boost end and count from end and
 * total, creating the boost if absent.
 */
using SimpleJSON;

public class BoosterVideoAds : IVideoAds {

	public float	dmg;

	public BoosterVideoAds(JSONClass obj) {
		dmg				= obj["dmg"].AsFloat; 
	}

	public void GiveRewards(JSONClass obj) {

		Player player = PlayerManager.Instance.player;

		if (player.damageBoost == null) {
			player.damageBoost = new DamageBoost();
		}

		player.damageBoost.end		= obj["end"].AsInt;
		player.damageBoost.numBoosts= obj["total"].AsInt;
	}

}
