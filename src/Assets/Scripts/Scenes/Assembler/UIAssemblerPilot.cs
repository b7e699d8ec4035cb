/*
 * Shows a pilot photo with a level-coloured border, or a no-pilot placeholder with a white border
 * when Init gets null.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAssemblerPilot : MonoBehaviour
{
    public Image img;
    public Image noPilot;
    public Image border;

    public string pilot;

    void OnDestroy()
    {
        CleanUpUtils.CleanUp(ref img);
        CleanUpUtils.CleanUp(ref noPilot);
        CleanUpUtils.CleanUp(ref border);
    }

    public void Init(string aPilot)
    {
        pilot = aPilot;

        img.gameObject.SetActive(pilot != null);
        noPilot.gameObject.SetActive(pilot == null);

        // A non-null pilot must be a key of the player's pilots, since its level colour is read
        // from there.
        if (pilot != null)
        {
            img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilot);
            border.color = PlayerManager.Instance.player.pilots[pilot].pilotData.GetPilotLevelColor();
        }
        else
        {
            border.color = Color.white;
        }
    }
}
