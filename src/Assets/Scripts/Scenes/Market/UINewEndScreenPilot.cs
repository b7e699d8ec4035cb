/*
 * Shows a pilot photo and the single medal matching the owned pilot's medal count, counting medal
 * slots from 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINewEndScreenPilot : MonoBehaviour {

    public Image img;
    public GameObject[] medals;
    [HideInInspector]
    public string pilot;
    public Text lblDamage;
    public Text lblDamagePlus;
    public Text lblSpeed;
    public Text lblSpeedPlus;
    public Text lblArmor;
    public Text lblArmorPlus;
    public Text lblRes;
    public Text lblResPlus;
    public Slider initialXp;
    public Slider addXp;
    public Text lblLevel;

    public void Init(string aPilot)
    {
        pilot = aPilot;
        img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(aPilot);
        Refresh();
    }

    public void Refresh()
    {
        // The local variable shadows the field, so the lookup uses this.pilot; the name must be
        // one of the player's pilots.
        PlayerPilot pilot = PlayerManager.Instance.player.pilots[this.pilot];
        int m = 1;
        foreach (GameObject medal in medals)
        {
            medal.SetActive(pilot.medals == m);
            ++m;
        }
    }
}
