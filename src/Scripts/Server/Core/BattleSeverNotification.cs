/*
 * Passes battle log pushes (channel "battle", type "log") to the PvP communication manager as the
 * data object, after logging the whole message in orange to the Unity console.
 */
using SimpleJSON;
using UnityEngine;

public class BattleSeverNotification : BaseServerNotification
{
    const string BattleChannel = "battle";
    const string LogType = "log";
    
    protected override bool OnMessageInternal(JSONClass obj, string channel, string type, string data)
    {
        if (channel == BattleChannel && type == LogType)
        {
            Debug.Log("<color=orange>" + obj.ToString() + "</color>");
            PVPCommunicationManager.Instance.OnAttackMessage(obj["data"].AsObject);
            return true;
        }
        return false;
    }
}
