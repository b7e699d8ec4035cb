/*
 * Shows the alliance that holds the wonder, with its name, level, flag and flag count from the
 * JSON given to Init. The popup is dismissed through the controller when a single touch anywhere
 * on screen ends, so Init must set the controller before Update runs.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PopupWonderOccupied : MonoBehaviour
{
    #region References

    public FlagConstructor flag;
    public Text lblName;
    public Text lblLevel;
    public Text lblFlags;

    #endregion

    #region Private Vars
    private AllianceWarMapManager controller;

    #endregion

    #region Unity Methods
    void OnDestroy()
    {
        flag = null;
        lblName = null;
        lblLevel = null;
        lblFlags = null;

        controller = null;
    }

    // Use this for initialization
    public void Init(JSONClass data, AllianceWarMapManager aController)
    {
        controller = aController;

        lblName.text = data["name"].Value;
        lblLevel.text = data["level"].Value;
        flag.Init(new FlagAlliance(data["flag"].Value));
        lblFlags.text = data["flags"].AsInt.ToString();
    }


    #endregion

    #region Actions


    #endregion

    #region Button Methods

    void Update()
    {
        // Only a one-finger touch counts, and only when it lifts. Multi-touch gestures and touches
        // still in progress keep the popup open.
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                controller.HideWonderOccupiedPopup();
            }
        }
    }


    #endregion
}
