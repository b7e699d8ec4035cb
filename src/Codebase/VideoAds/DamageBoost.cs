/*
 * Stores a boost's end timestamp and boost count.
 */
using SimpleJSON;
using UnityEngine;

public class DamageBoost {
	public int end;
	public int numBoosts;

	public DamageBoost() {}

	public DamageBoost(int aEnd, int aNumBoost) {
		end			= aEnd;
		numBoosts 	= aNumBoost;
	}

	/// <summary>
	/// The multiplier is 1 plus dmg per boost: dmg 0.1 with 3 boosts gives 1.3.
	/// </summary>
	public float GetBoost() {
		BoosterVideoAds data = (BoosterVideoAds) GameDataManager.Instance.videoAdsData["boosters"][1];
		return 1 + (data.dmg * numBoosts);
	}
}
