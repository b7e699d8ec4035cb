using UnityEngine;
using UnityEngine.UI;

// The chat window over the menus: opens and closes, and shows one room, the global one or the player's alliance room while the player has an alliance.
public class ChatController : MonoBehaviour
{
    public string globalRoomName = "global";
    public string factionRoomName = "alliance";
    public GameObject window;
    public RoomChatPanel roomPanel;
    public Button factionButton;
    [HideInInspector]
    public bool opened;

    public void MainPressed()
    {
        opened = !opened;
        window.SetActive(opened);
        Refresh();
    }

    public void RoomPressed(string room)
    {
        roomPanel.roomName = room;
        Refresh();
    }

    public void Refresh()
    {
        bool member = PlayerManager.Instance.player != null && PlayerManager.Instance.player.allianceData.allianceId != 0;
        factionButton.interactable = member;
        string room = member && roomPanel.roomName == factionRoomName ? factionRoomName : globalRoomName;
        if (opened)
            roomPanel.Init(room);
        else
            roomPanel.roomName = room;
    }
}
