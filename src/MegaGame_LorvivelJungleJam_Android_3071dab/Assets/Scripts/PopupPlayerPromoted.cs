/*
 * Announces a member's promotion with their name, their icon and the new rank's localized title in
 * the rank's gradient colors, then runs the given callback when OK is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPlayerPromoted : MonoBehaviour
{
    #region References

    public Text lblPlayerAndName;

    public Image playerIcon;
    public Text lblRank;

    #endregion

    #region Private Vars

    private System.Action _closeCallback;

    #endregion

    #region Unity Methods

    // Use this for initialization
    public void Init(string name, int icon, int rank, System.Action closeCallback)
    {
        _closeCallback = closeCallback;
        lblPlayerAndName.text = string.Format(LocalizationManager.Instance.GetText("tid_player_NAME_is_now"), name);

        playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(icon);

        // The rank number is cast to PlayerTidRanks, and the lowercased enum name is used as the
        // localization key.
        lblRank.text = LocalizationManager.Instance.GetText(((PlayerTidRanks)rank).ToString().ToLower());

        // Each rank's color pair gives the top color at index 0 and the bottom color at index 1. A
        // rank outside 1 to 4 leaves the gradient colors unchanged.
        switch (rank)
        {

            case 1:
                lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank1[0];
                lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank1[1];
                break;
            case 2:
                lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank2[0];
                lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank2[1];
                break;
            case 3:
                lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank3[0];
                lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank3[1];
                break;
            case 4:
                lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank4[0];
                lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank4[1];
                break;
        }
    }


    #endregion

    #region Actions

    public void Close()
    {
        // Invoked without a null check, so Init must receive a non-null closeCallback.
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
