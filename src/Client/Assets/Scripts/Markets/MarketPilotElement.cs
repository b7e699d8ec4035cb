/*
 * Shows a pilot card offer with its localized name. Bought turns on the glow and starts its fade
 * after a purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketPilotElement : MonoBehaviour
{
    public UIPilotCard pilotCard;

    public Text lblTitle;
	public GameObject glow;

    public string pilot;

    void OnDestroy()
    {
        glow = null;
        lblTitle = null;
        pilotCard = null;
    }

    public void Init(string aPilot, int amount)
    {
        pilot = aPilot;
        glow.SetActive(false);
        pilotCard.Init(aPilot, amount);
        // The stored pilot string forms the localization key for the displayed name.
        this.lblTitle.text = LocalizationManager.Instance.GetText("tid_pilot_" + pilot + "_name");
    }

    public void Bought()
    {
        glow.SetActive(true);
        CanvasGroupFader fader = glow.GetComponent<CanvasGroupFader>();
        StartCoroutine(fader.StartFade(1f, 0f, 1f, 0f));
    }
}
