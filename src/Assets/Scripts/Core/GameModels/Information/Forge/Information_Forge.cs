/*
 * Plain record for one forge box: roll pairs, c/t/u values, timing, display, grouping and id
 * fields, a ForgeCost, and JSON arrays of maximum rewards. overridenMapTitanDisplay defaults to
 * -1.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class ForgeBoxData
{
	public List<KeyValuePair<int, int>> rolls;
	public int c;
	public int t;
	public int u;
	public int parent;
	public ForgeType type;
    public int background;
    public int image;
    public int start;
    public int duration;
    public int order;
    public int group;
    public int id;
    public int overridenMapTitanDisplay = -1;

    public ForgeCost forgeCost;

    public SimpleJSON.JSONArray piecesMaxReward;
    public SimpleJSON.JSONArray artifactsMaxReward;
    public SimpleJSON.JSONArray pilotsMaxReward;
}
