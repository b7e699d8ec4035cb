/*
 * A locked titan slot. Pressing it plays an error click and shows a localized locked alert. Each
 * frame, its platform sinks as the first child nears the horizontal centre of the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockedTitanPanel : MonoBehaviour
{
    public Transform platform;
    public Vector3 initialPos;

    void Start() {
        initialPos = platform.localPosition;
    }

    public void Pressed() {
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        PopupManager.Instance.ShowAlertPopup(
            LocalizationManager.Instance.GetText("tid_hangar_locked_title"),
            LocalizationManager.Instance.GetText("tid_hangar_locked_desc"), null);
    }

    void Update() {
        var tit = Camera.main.WorldToScreenPoint(transform.GetChild(0).position);
        float dist = tit.x - Screen.width/2f;

        // Scaling is 1 at screen centre and 0 at 300 px or more away. At 150 px off it is 0.5,
        // which puts the platform 75 units below initialPos.y.
        var scaling = 1-Mathf.Clamp(Mathf.Abs(dist)/300, 0, 1);
        float finalpos = Mathf.Lerp(initialPos.y, initialPos.y-150, scaling);
        platform.localPosition = new Vector3(initialPos.x, finalpos, initialPos.z);
    }
}
