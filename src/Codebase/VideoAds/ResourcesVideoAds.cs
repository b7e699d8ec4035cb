/*
 * Reads the t, u and c amounts from ad config and, on reward, adds them to the player's resources,
 * ignoring the reward payload.
 */
using UnityEngine;
using SimpleJSON;

public class ResourcesVideoAds : IVideoAds {
	public int 	t;
	public int 	u;
	public int 	c;

	public ResourcesVideoAds(JSONClass obj) {
		t = obj["t"].AsInt;
		u = obj["u"].AsInt;
		c = obj["c"].AsInt;
	}

	public void GiveRewards(JSONClass obj) {
		PlayerManager.Instance.player.AddResources(t, u, c, false, "videoads", "videoads", false);
	}
}
