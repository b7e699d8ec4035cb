/*
 * Records when a time box period started and which entries were claimed; claims are read only if
 * the stored start matches the game's current start for that box.
 */
using SimpleJSON;
using System.Collections.Generic;

public class PlayerTimeBoxData  
{
    public int start;
    public List<int> claimed;

    public PlayerTimeBoxData(int aKey, JSONClass obj)
    {
        start = obj["start"].AsInt;
        claimed = new List<int>();

        // When the start differs, older claims are dropped and the list stays empty.
        if (start == GameDataManager.Instance.timeBoxes[aKey].startTS){
            foreach (JSONNode claim in obj["claimed"].AsArray){
                claimed.Add(claim.AsInt);
            }
        }
    }

    public PlayerTimeBoxData()
    {
        start = Utils.GetTimestamp();
        claimed = new List<int>();
    }
}
