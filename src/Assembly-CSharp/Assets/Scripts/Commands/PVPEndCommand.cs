/*
 * Builds the end-of-PvP-battle request once in the constructor from caller-supplied titan and
 * stats JSON plus turret and piece collections, and ToJSON returns that object. Pieces and turrets
 * are sorted before they are written, so their order is fixed by their values. Some keys appear
 * only under conditions: id needs a battle id, and retreat only appears on a loss.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class PVPEndCommand : Command
{
    private JSONClass _json;

    public PVPEndCommand(string battleId, string enemyId, string pvp, ObmelorDictionary<string, int> turrets, JSONClass titansJson, JSONClass statsJson, bool win, List<PlayerTitanPart> pieces, bool retreat)
    {
        this.id = "pvp_end";
        this.ts = Utils.GetTimestamp();
        // For the map name, a string with an underscore yields its second segment, so a_b_c gives
        // b. With no underscore the whole string is used.
        string[] strArray = pvp.Split(new char[] { '_' });
        this._json = new JSONClass();
        this._json["cmd"] = this.id;
        // enemyId must be a numeric string.
        this._json["defender"] = new JSONData(int.Parse(enemyId));
        if (!string.IsNullOrEmpty(battleId))
        {
            this._json["id"] = battleId;
        }
        this._json["map"] = (strArray.Length != 1) ? strArray[1] : strArray[0];
        this._json["pieces"] = this.GetPiecesJson(pieces);
        if (!win)
        {
            this._json["retreat"] = new JSONData(retreat);
        }
        this._json["stats"] = statsJson;
        this._json["titans"] = titansJson;
        this._json["ts"] = new JSONData(this.ts);
        this._json["turrets"] = this.GetTurretsJson(turrets);
        this._json["win"] = new JSONData(win);
    }

    /// <summary>
    /// Compares uids as numbers, so uid 10 sorts after 9, where a string sort would put it first.
    /// </summary>
    private int ComparePiecesUIDs(PlayerTitanPart a, PlayerTitanPart b)
    {
        return int.Parse(a.uid).CompareTo(int.Parse(b.uid));
    }

    private JSONArray GetPiecesJson(List<PlayerTitanPart> pieces)
    {
        JSONArray array = new JSONArray();
        if (pieces != null)
        {
            // Sorts the caller's list in place, so the caller sees the new order afterwards. A
            // null list gives an empty array.
            pieces.Sort(new Comparison<PlayerTitanPart>(this.ComparePiecesUIDs));
            foreach (PlayerTitanPart part in pieces)
            {
                array[part.uid] = new JSONData(int.Parse(part.uid));
            }
        }
        return array;
    }

    /// <summary>
    /// turrets must be non-null. Its keys are sorted with the default string comparer before being
    /// added, which fixes the key order.
    /// </summary>
    private JSONClass GetTurretsJson(ObmelorDictionary<string, int> turrets)
    {
        JSONClass class2 = new JSONClass();
        List<string> list = new List<string>();
        foreach (string str in turrets.Keys)
        {
            list.Add(str);
        }
        list.Sort();
        foreach (string str2 in list)
        {
            int num = turrets[str2];
            class2.Add(str2, new JSONData(num));
        }
        return class2;
    }

    public override JSONClass ToJSON()
    {
        return this._json;
    }
}
