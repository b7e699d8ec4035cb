/*
 * Popup with a panel: the player can rate the app, email feedback built by PlayerManager, or close
 * it, and closing runs the callback given to Init.
 */
using UnityEngine;

using NativeToolbox;


public class RatePopup : MonoBehaviour 
{
	public GameObject Panel01;	
	System.Action _closeCallback;

	public void Init (System.Action closeCallback)
	{
		_closeCallback = closeCallback;
        Panel01.SetActive(true);
	}

	public void Yes02Pressed()
	{
		ConnectionManager.Instance.RateUs();
		Close ();
	}

	public void SendPressed()
	{
		var playerManager = PlayerManager.Instance;

		string subject = playerManager.GetFeedbackSubject();
		string body = playerManager.GetFeedbackBody();

		NativeToolbox.MessagingKit.ShowEmailComposer("support@studio.example", null, null, subject, body, null);
	}

	/// <summary>
	/// Any close path, including a Yes02Pressed rating, runs the callback that Init stored, so Init
	/// must run first.
	/// </summary>
	public void Close()
	{
		_closeCallback();
	}
}
