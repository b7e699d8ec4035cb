/*
 * Builds a defense_upgrade command from a map of defense type to an int-to-int map, nesting both
 * levels as JSON objects under defenses.
 */
using System.Collections.Generic;
using SimpleJSON;

public class DefensesUpgradeCommand : Command
{
    private JSONClass objData;

    public DefensesUpgradeCommand(Dictionary<string, Dictionary<int, int>> dic)
    {
        this.id = "defense_upgrade";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        JSONClass defenses = new JSONClass();
        foreach (KeyValuePair<string, Dictionary<int, int>> type in dic)
        {
            JSONClass levels = new JSONClass();
            foreach (KeyValuePair<int, int> kv in type.Value)
            {
                // JSON object keys are strings, so each int key is written as text: a type that
                // maps 3 to 5 becomes {"3": 5} under that type's key.
                levels[kv.Key.ToString()] = new JSONData(kv.Value);
            }
            defenses[type.Key] = levels;
        }
        this.objData["defenses"] = defenses;
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
