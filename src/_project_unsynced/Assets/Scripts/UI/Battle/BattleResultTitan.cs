/*
 * Fills one titan entry of the battle report: its power with thousands separators, its class icon
 * resized to native size, and its pilot view, passing the medals from the same PVPTitanData.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultTitan : MonoBehaviour
{
    public Text lblPower;
    public Image iconClass;
    public UINewAcademyPilot Pilot;

    public void Init( PVPTitanData data )
    {
        lblPower.text = data.power.ToString("n0");
        iconClass.sprite = SharedImagesManagerEx.Instance.GetClassIcon(data.titanClass);
        UIHelper.SetNativeSizeEx(iconClass, EUIHelperImageSize.NativeSize);
        Pilot.Init(data.pilot, true, data.medals);
    }
}
