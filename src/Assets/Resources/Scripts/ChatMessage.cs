using SimpleJSON;

// One line of a chat room as the server sends it: who wrote it (player id, name, icon), the text and when.
public class ChatMessage
{
    public string room;
    public int player;
    public string name;
    public int icon;
    public string text;
    public int ts;

    public ChatMessage(string aRoom, JSONClass data)
    {
        room = aRoom;
        player = data["player"].AsInt;
        name = data["name"].Value;
        icon = data["icon"].AsInt;
        text = data["text"].Value;
        ts = data["ts"].AsInt;
    }
}
