using UnityEngine;

// The message center's panel for writing to the alliance; the message center only hides it (alliance messages go through the send-message popup).
public class MessageCenterSendMessagePanel : MonoBehaviour
{
}
