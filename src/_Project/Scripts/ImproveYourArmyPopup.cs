/*
 * A popup for a lost battle. Any single-finger tap closes it, which continues the lose end
 * sequence and hides the popup.
 */
using UnityEngine;

public class ImproveYourArmyPopup : MonoBehaviour {

    RectTransform _myRectT;

    public void ClosePressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        PlayModeUIControl.instance.LoseGameEndSequence(false);
        AnimateDown();
    }

    void OnEnable()
    {
        PlayModeUIControl.instance.DestroyCountDownAudio();

        _myRectT = GetComponent<RectTransform>();
        AnimateUp();
    }

    void AnimateUp()
    {
    }

    void AnimateDown()
    {
        TurnThisOff();
    }

    void TurnThisOff()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        // ClosePressed deactivates the object, which stops Update, so a tap closes the popup only
        // once per showing.
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                ClosePressed();
            }
        }
    }
}
