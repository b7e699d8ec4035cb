/*
 * Holds a player level's XP value, its reward JSON groups and an unlock value. HasReward returns
 * false only when all five reward groups are empty.
 */
using SimpleJSON;

public class PlayerLevel
{

    public int xp;
    public JSONClass artifacts;
    public JSONClass pilots;
    public JSONClass resources;
    public JSONClass speedUps;
    public JSONClass forge;

    public int unlock;

    public bool HasReward()
    {
        if (artifacts.Count == 0 && pilots.Count == 0 && resources.Count == 0 && speedUps.Count == 0 && forge.Count == 0)
        {
            return (false);
        }

        return (true);
    }
}
