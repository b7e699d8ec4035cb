/*
 * Grants rewards described by a JSON object.
 */
using SimpleJSON;

public interface IVideoAds
{
	void GiveRewards(JSONClass obj);
}
