/*
 * Shows a pilot portrait marked by ownership. A null pilot clears the image and the flags, while a
 * named pilot shows the full or small photo, dimmed to 30% alpha when the player does not own it.
 * Medals are hidden at the start of each Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilot : MonoBehaviour {

    public Image locked;
    public Image img;
    public GameObject notAvailable;
    public string pilot;
    public bool isLocked;
    public bool isAvailable;
    public Image[] medals;

    public void Init(string aPilot, int level, bool fromHangar, bool assemblerPhoto)
    {
        foreach (Image m in medals)
        {
            m.gameObject.SetActive(false);
        }

        pilot = aPilot;

        if (pilot == null)
        {
            img.enabled = false;
            isLocked = false;
            isAvailable = false;
            locked.gameObject.SetActive(false);

            if (notAvailable != null)
            {
                notAvailable.SetActive(false);
            }
            
            OffMedals();
        }
        else
        {
            img.enabled = true;
            // assemblerPhoto picks the full picture from SharedImagesManagerEx; otherwise the
            // small photo sprite is used.
            if (assemblerPhoto)
                SharedImagesManagerEx.Instance.SetPilotFull(img, aPilot, false);
            else
                img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(aPilot);

            isLocked = !PlayerManager.Instance.player.pilots.ContainsKey(aPilot);
            // isLocked is the negation of ownership, so this is true just when the player owns the
            // pilot.
            isAvailable = !isLocked || PlayerManager.Instance.player.pilots.ContainsKey(aPilot);

            // Fades over 0.1 seconds ignoring time scale, so it also runs when the time scale is
            // zero.
            img.CrossFadeAlpha(isLocked ? 0.3F : 1F, 0.1F, true);

            if (notAvailable != null)
            {
                notAvailable.SetActive(!isAvailable);
            }
             
            locked.gameObject.SetActive(isAvailable && isLocked);

            bool found = false;

            // Searches owned pilots by name; only an owned pilot reaches SetMedals.
            foreach (PlayerPilot plPilot in PlayerManager.Instance.player.pilots.Values)
            {
                if (plPilot.name == aPilot)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                OffMedals();
            }
            else
            {
                SetMedals(GameDataManager.Instance.pilots[aPilot], level);
            }

        }
    }

    /// <summary>
    /// Hides every medal; an empty array returns at once.
    /// </summary>
    public void OffMedals()
    {
        if (medals.Length == 0)
        {
            return;
        }
        
        for (int p = 0; p < medals.Length; ++p)
        {
            medals[p].gameObject.SetActive(false);
        }
    }

    private void SetMedals(PilotData pd, int level)
    {
    }
}
