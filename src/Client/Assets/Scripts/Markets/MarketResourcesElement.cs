/*
 * Shows the titanium and uranium amounts of a resources offer, hiding any currency whose amount is
 * zero or negative. Bought lights the glow and fades it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketResourcesElement : MonoBehaviour
{
    public GameObject rootSingleTitanium;
    public GameObject rootSingleUranium;

    public Text lblSingleTitanium;
    public Text lblSingleUranium;

	public GameObject glow;

    void OnDestroy()
    {
        rootSingleTitanium = null;
        rootSingleUranium = null;

        lblSingleTitanium = null;
        lblSingleUranium = null;

        glow = null;
    }

    public void Init(int t, int u)
    {
        // Each root is shown only for a positive amount, so an offer with only titanium hides the
        // uranium row.
        rootSingleTitanium.gameObject.SetActive(t > 0);
        rootSingleUranium.gameObject.SetActive(u > 0);
        
        // Format "n0" adds group separators for the current culture and no decimals; for example,
        // 12500 shows as "12,500" under en-US.
        lblSingleUranium.text = u.ToString("n0");
        lblSingleTitanium.text = t.ToString("n0");
        
		glow.SetActive(false);   
    }

    public void Bought()
    {
        glow.SetActive(true);
        CanvasGroupFader fader = glow.GetComponent<CanvasGroupFader>();
        StartCoroutine(fader.StartFade(1f, 0f, 1f, 0f));
    }
}
