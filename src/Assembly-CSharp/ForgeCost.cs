/*
 * Parses a forge box cost from JSON. "wait_c" is read into waitCredits and "wait_time" into
 * waitTime.
 */
using SimpleJSON;

public class ForgeCost
{
	public int c;

	public int t;

	public int u;

	public int rolls;

	public int waitTime;

	public int waitCredits;

	public ForgeCost(JSONClass obj)
	{
		this.c = obj["c"].AsInt;
		this.t = obj["t"].AsInt;
		this.u = obj["u"].AsInt;
		this.rolls = obj["rolls"].AsInt;
		this.waitTime = obj["wait_time"].AsInt;
		this.waitCredits = obj["wait_c"].AsInt;
	}
}
