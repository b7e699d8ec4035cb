using UnityEngine;
using UnityEngine.UI;

// A line of a chat room: the writer's icon and name, the text and how long ago it was written.
public class ChatLine : MonoBehaviour
{
    public PlayerIconChat playerIcon;
    public Text lblName;
    public Text lblText;
    public Text lblTime;
    ChatMessage msg;

    public void Init(ChatMessage aMsg)
    {
        msg = aMsg;
        playerIcon.Init(this, msg.player, msg.icon);
        lblName.text = msg.name;
        lblText.text = msg.text;
        RefreshTime();
    }

    public void RefreshTime()
    {
        lblTime.text = Utils.SecondsToDHMS(Utils.GetTimestamp() - msg.ts);
    }

    public void ShowTooltip()
    {
        PopupManager.Instance.ShowOffTooltip(msg.player, msg.icon);
    }
}
