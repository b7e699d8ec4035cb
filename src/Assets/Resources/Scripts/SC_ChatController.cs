/*
 * Shows one chat room's messages, newest first, with an input for sending new ones. Init empties
 * the line container, rebuilds lines from ChatManager's stored messages for the channel and
 * scrolls to the top after a short delay. AddMessage creates one line and places it first. Sending
 * goes through ChatManager and clears the input. Update refreshes each line's time at most once a
 * minute.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoomChatPanel : MonoBehaviour{

    public string roomName;
    public GameObject rootLines;
    public GameObject ChatLinePrefab;
    public InputField input;
    public ScrollRect scrollRect;
    public Button btnSend;
    public System.Collections.Generic.List<ChatLine> lines = new System.Collections.Generic.List<ChatLine>();
    private int lastUpdate;
    private void OnDestroy() {
      rootLines = null;
      ChatLinePrefab = null;
      input = null;
      scrollRect = null;
      
      CleanUpUtils.CleanUp(ref btnSend);
      CleanUpUtils.CleanUp(ref lines);
    }

    public void Init(string channel){
        roomName = channel;

        // Unity's Destroy takes effect at the end of the frame, so the old children are still
        // present while the new lines are added.
        foreach(Transform t in rootLines.transform)
        {
            GameObject.Destroy(t.gameObject);
        }

        // A room with no stored messages is shown as an empty panel.
        if(!ChatManager.Instance.messages.ContainsKey(roomName)) return;

        lines.Clear();
        foreach( ChatMessage msg in ChatManager.Instance.messages[roomName])
        {
            this.AddMessage(msg);
        }

        // Scrolls to the top, where the newest line sits, after a delay of 0.1 seconds rather than
        // at once.
        MegaManager.Instance.DelayedCall(SetTo1, 0.1f);

        if(roomName == ChatManager.Instance.chatController.factionRoomName)
        {
        }
    }


    public void AddMessage(ChatMessage msg)
    {
        GameObject line = ObjectsInstantiator.LoadObject(ChatLinePrefab);
        line.transform.SetParent( rootLines.transform);
        // Scale, position and rotation are reset after parenting, so the line carries no transform
        // from the prefab or its world placement.
        line.transform.localScale = Vector3.one;
        line.transform.localPosition = Vector3.zero;
        line.transform.localRotation = Quaternion.identity;
        line.GetComponent<ChatLine>().Init(msg);
        // Place most recent on top
        line.transform.SetAsFirstSibling();

        lines.Add(line.GetComponent<ChatLine>());
    }

    public void SetTo1()
    {
        if(this.scrollRect != null)
        {
            this.scrollRect.verticalNormalizedPosition = 1;
        }
    }


    public void EndEdit(){
        // Sends only when editing ended through Submit or an Enter key, not when focus was simply
        // lost.
        if(Input.GetButtonDown("Submit") || Input.GetKeyDown (KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            SendPressed();     
        }
    }

    public void SendPressed() {
        string chatText = input.text;
        
        // Only empty text is skipped; any other text, including whitespace, is sent as typed.
        if ( !String.IsNullOrEmpty( chatText ) )
        {
            ChatManager.Instance.SendChat(this.roomName, chatText);
            input.text = string.Empty;   
        }
    }
    

    void Update(){
        // lastUpdate starts at zero, so the first frame refreshes every line. After that, lines
        // refresh only once more than 60 seconds have passed.
        if(Utils.GetTimestamp() - lastUpdate > 60)
        {
            lastUpdate = Utils.GetTimestamp();
            
            foreach(ChatLine cl in lines)
            {
                if(cl == null ) continue;
                cl.RefreshTime();
            }
        }
    }
}
