/*
 * Fills an end-screen panel with a skill's sprite, name and description, and hands the optional
 * callback to the HideOnTap component.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewSkillEndScreen : MonoBehaviour {

    public Image skillImage;
    public Text skillName;
    public Text skillDesc;
    public HideOnTap hideOnTap;

    public void Init (Sprite s, string sn, string sd, System.Action callback = null)
    {
        skillImage.sprite = s;
        skillName.text = sn;
        skillDesc.text = sd;
        hideOnTap.callback = callback;
    }
}
