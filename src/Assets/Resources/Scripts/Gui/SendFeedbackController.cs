/*
 * Sends free-text player feedback as a POST to the game service's player/feedback endpoint. While
 * a request is in flight, both the send button and the input are disabled. The success and error
 * callbacks, TextSent and TextNotSent, re-enable them, and only success clears the text.
 * TextChanged keeps the button disabled while the trimmed text is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class SendFeedbackController : MonoBehaviour
{
    public Button btnSend;
    public InputField inputField;

    public void SendPressed()
    {
        // Input made only of whitespace trims to empty and is not sent.
        string message = inputField.text.Trim();

        if (!string.IsNullOrEmpty(message)){
            ObmelorDictionary<string, string> dct = Utils.CreateCommonDictionary();
            dct.Add("message", message);
           
            btnSend.interactable = false;
            inputField.interactable = false;

            // The request runs as a coroutine on this component, so its callbacks depend on this
            // object staying alive and active.
            StartCoroutine(ConnectionManager.Instance.CallService(Constants.ServicesSignature, "player/feedback", "POST", 
                dct, TextSent, TextNotSent, ConnectionManager.SERVICE.GAME));
        }
    }

    public void TextChanged()
    {
        btnSend.interactable = !string.IsNullOrEmpty(inputField.text.Trim());
    }

    public void TextSent(JSONClass data)
    {
        btnSend.interactable = true;
        inputField.interactable = true;
        inputField.text = string.Empty;
        
        Debug.Log(data);
    }

    public void TextNotSent(string error)
    {
        btnSend.interactable = true;
        inputField.interactable = true;
        
        Debug.LogError(error);
    }

}
