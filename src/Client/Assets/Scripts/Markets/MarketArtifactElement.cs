/*
 * Displays one artifact offer inside the market buy popup. Init fills the icon, the amount text
 * and a title based on rarity, and Bought turns on the glow and starts its fade once the purchase
 * animation reaches it.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class MarketArtifactElement : MonoBehaviour
{
    public Image icon;
    public Text lblAmount;
    public Text lblTitle;
    public GameObject glow;

    void OnDestroy()
    {
        lblAmount = null;
        lblTitle = null;
        glow = null;

        CleanUpUtils.CleanUp(ref icon);
    }

    public void Init(string artifact, string amount)
    {
        Artifact art = Artifact.GetArtifactBasedOnString(artifact);
        icon.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(artifact);
        lblAmount.text = amount;
        // The glow stays hidden until Bought turns it on after a purchase.
        glow.SetActive(false);
        // The title key is the artifact's rarity enum name, in lower case, appended to
        // "tid_artifact_".
        lblTitle.text = LocalizationManager.Instance.GetText("tid_artifact_" + art.rarity.ToString().ToLower());
    }

    public void Bought()
    {
        glow.SetActive(true);
        CanvasGroupFader fader = glow.GetComponent<CanvasGroupFader>();
        StartCoroutine(fader.StartFade(1f, 0f, 1f, 0f));
    }
}
