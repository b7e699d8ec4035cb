/*
 * Tells the player that a named member was kicked, showing that member's icon, and runs the given
 * callback when OK is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPlayerKicked : MonoBehaviour
{
    #region References

    public Text lblPlayerAndName;

    public Text lblInfo;

    public Image playerIcon;

    #endregion

    #region Private Vars

    private System.Action _closeCallback;

    #endregion


    #region Unity Methods

    // Use this for initialization
    public void Init(string name, int icon, System.Action closeCallback)
    {
        _closeCallback = closeCallback;
        lblPlayerAndName.text = string.Format(LocalizationManager.Instance.GetText("tid_player_NAME"), name);

        lblInfo.text = LocalizationManager.Instance.GetText("tid_was_kicked");

        playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(icon);
    }


    #endregion

    #region Actions

    public void Close()
    {
        // The callback is invoked without a null check, so Init must receive a non-null
        // closeCallback.
        _closeCallback();
    }

    #endregion

    #region Button Methods

    public void OkPressed()
    {
        Close();
    }


    #endregion

}
