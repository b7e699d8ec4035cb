/*
 * Shows a pilot photo with a card count and, when a target is set, keeps the card on screen above
 * that target's world position each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotCard : MonoBehaviour {

    public Image img;
    public Text lblAmmount;
    public Transform target;
    public Slider progressBar;
    public Text lblProgress;
    public Image imgProgressToMedal;
    public string pilot;

    void OnDestroy()
    {
        lblAmmount = null;
        CleanUpUtils.CleanUp(ref img);
    }

    /// <summary>
    /// Always hides the progress bar and returns false.
    /// </summary>
    public bool Init(string aPilot, int ammount)
    {
        pilot = aPilot;
        img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilot);
        lblAmmount.text = ammount.ToString();
        
        if (progressBar != null)
        {
            progressBar.gameObject.SetActive(false);
        }
        
        return false;
    }

    public void SetAvailable(bool b)
    {
        img.material = b ? null : SharedImagesManagerEx.Instance.disabledUI;
    }
    
    public void updatePosition()
    {
        if (target == null)
        {
            return;
        }

        // Rotation is reset and the card is placed 100 units above the target's screen position.
        GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, 0);
        Vector3 pos = Tools.GetScreenPositionFromWorldPosition(target.position,0f);

        Vector2 v2 = (Vector2)pos;

        GetComponent<RectTransform>().anchoredPosition3D = pos + Vector3.up * 100;
    }

    /// <summary>
    /// Runs after all Update calls, so the card follows where the target ended the frame.
    /// </summary>
    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }

        updatePosition();
    }
}
