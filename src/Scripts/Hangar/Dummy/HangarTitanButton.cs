/*
 * Shows one hangar team slot. With a titan it shows the titan's photo and an armor bar and hides
 * the text and lock. With no titan it shows the text label when the slot index is under limitTeam,
 * or the lock icon otherwise. SetLife fills the bar with the share of armor left.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HangarTitanButton : MonoBehaviour
{
    public RectTransform selectedBorder;

    public int idx;
    [HideInInspector]
    public Titan titan;
    [HideInInspector]
    public HangarController controller;

    public Image img;

    public Image locked;

    public Text text;

    public Slider progressBarLife;

    public void Init(Titan t,int aIdx, int limitSlots, int limitTeam, HangarController aController)
    {
        controller = aController;
        idx = aIdx;
        titan = t;

        if (t != null)
        {
            img.sprite = CachingLoader.Instance.LoadPhotoSprite(titan);
            text.gameObject.SetActive(false);
            img.gameObject.SetActive(true);
            progressBarLife.gameObject.SetActive(true);
            SetLife();
            locked.gameObject.SetActive(false);
        }
        else 
        {
            // Example with limitTeam 3: empty slots 0 to 2 show the label, and slots 3 and up show
            // the lock.
            if (idx < limitTeam)
            {
                text.gameObject.SetActive(true);
                img.gameObject.SetActive(false);
                progressBarLife.gameObject.SetActive(false);
                locked.gameObject.SetActive(false);
            }
            else
            {
                text.gameObject.SetActive(false);
                img.gameObject.SetActive(false);
                progressBarLife.gameObject.SetActive(false);
                locked.gameObject.SetActive(true);
            }
        }
    }

    public void SetLife()
    {
        // The bar value is current armor over the maximum in stats, so 30 of 120 gives 0.25. Init
        // calls this only when a titan is present, and later callers need titan set.
        progressBarLife.value = (float)titan.armor / (float)titan.stats.armor;
    }
}
