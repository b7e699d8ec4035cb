/*
 * Outgoing lines are wrapped as chat-channel messages with the room as their type. While the
 * commands socket is closed they wait in _pending, and OnConnected first asks for the log and then
 * resends them. Incoming lines are stored in a list per room, newest last, with at most 100 kept.
 * They reach the room panel only when that room is showing, and LogReceived replaces whole rooms
 * at once.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

// The chat client, one for the whole game: sends chat lines on the commands WebSocket (kept while it is closed), keeps the rooms' messages it receives, shows or hides the chat and opens the message center.
public class ChatManager : MonoBehaviour
{
    const string Channel = "chat";
    const string LogType = "log";
    /// <summary>
    /// Once a room holds more than this, its oldest message is dropped.
    /// </summary>
    const int MaxMessages = 100;

    public static ChatManager Instance { get; private set; }

    public ChatController chatController;
    public GameObject allPanel;
    public MessagesController messagesController;

    public Dictionary<string, List<ChatMessage>> messages = new Dictionary<string, List<ChatMessage>>();
    List<JSONClass> _pending = new List<JSONClass>();

    void Awake()
    {
        // A later copy destroys itself, so the first instance and the messages it holds live on.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void Init()
    {
        // Without an alliance, the alliance room's stored messages are dropped.
        if (PlayerManager.Instance.player.allianceData.allianceId == 0)
            messages.Remove(chatController.factionRoomName);
        chatController.Refresh();
    }

    public void Show()
    {
        chatController.gameObject.SetActive(true);
    }

    public void Hide()
    {
        // The window is closed first, so opened is false while the chat is hidden.
        if (chatController.opened)
            chatController.MainPressed();
        chatController.gameObject.SetActive(false);
    }

    public void SendChat(string room, string text)
    {
        JSONClass data = new JSONClass();
        data["text"] = text;
        Send(room, data);
    }

    void Send(string type, JSONClass data)
    {
        JSONClass msg = new JSONClass();
        msg["channel"] = Channel;
        msg["type"] = type;
        msg["data"] = data;
        string url = ConnectionManager.Instance.GetCommandsWebSocketUrl();
        // A log request is never queued, since OnConnected sends a new one anyway.
        if (WebsocketsManager.IsOpen(url))
            WebsocketsManager.Send(url, msg);
        else if (type != LogType)
            _pending.Add(msg);
    }

    // (re)connected: ask for the rooms' recent messages, then send what was written meanwhile
    public void OnConnected()
    {
        Send(LogType, new JSONClass());
        // The list is swapped out before resending: if the socket is still closed, Send re-queues
        // into the new list rather than adding to the one being iterated.
        List<JSONClass> pending = _pending;
        _pending = new List<JSONClass>();
        foreach (JSONClass msg in pending)
            Send(msg["type"].Value, msg["data"].AsObject);
    }

    public void OnMessageReceived(string type, JSONClass data)
    {
        List<ChatMessage> list;
        // A room heard for the first time gets its own list.
        if (!messages.TryGetValue(type, out list))
            messages[type] = list = new List<ChatMessage>();
        ChatMessage msg = new ChatMessage(type, data);
        list.Add(msg);
        // Only one message is removed per arrival, which holds each list at 100 at most.
        if (list.Count > MaxMessages)
            list.RemoveAt(0);
        // Only the room the open panel is showing gets the line added live.
        if (chatController.opened && chatController.roomPanel.roomName == type)
            chatController.roomPanel.AddMessage(msg);
    }

    // a room's recent messages, oldest first, by room: { "global": [ ... ], "alliance": [ ... ] }
    public void LogReceived(JSONClass data)
    {
        foreach (KeyValuePair<string, JSONNode> room in data)
        {
            // Each room in the log replaces its list outright, with no cap applied; rooms missing
            // from the log keep what they had.
            List<ChatMessage> list = messages[room.Key] = new List<ChatMessage>();
            foreach (JSONNode n in room.Value.AsArray)
                list.Add(new ChatMessage(room.Key, n.AsObject));
        }
        // Refresh re-inits the showing room's panel if the chat is open.
        chatController.Refresh();
    }

    public void MessagesPressed()
    {
        allPanel.SetActive(true);
        messagesController.gameObject.SetActive(true);
        messagesController.Init(true);
    }

    public void CloseMessagesPressed()
    {
        messagesController.gameObject.SetActive(false);
        allPanel.SetActive(false);
    }

    public void InitMessageController()
    {
        // The message center is re-inited only while it is visible in the hierarchy.
        if (IsMessageControllerActive())
            messagesController.Init();
    }

    public bool IsMessageControllerActive()
    {
        return messagesController.gameObject.activeInHierarchy;
    }

    public bool IsMessageControllerPrivateToggleOn()
    {
        return IsMessageControllerActive() && messagesController.IsPrivateToggleOn();
    }

    public void MessageControllerPressPrivateToggle()
    {
        messagesController.PressPrivateToggle();
    }
}
