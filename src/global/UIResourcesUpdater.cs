/*
 * Every frame writes the player's titanium, uranium and credits, with group separators, into
 * whichever of the three labels are assigned. Unassigned labels fail Unity's object truth test and
 * are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResourcesUpdater : MonoBehaviour    {

    public Text titanium;
    public Text uranium;
    public Text credits;

    void Update() {       
        if (titanium) { titanium.text = PlayerManager.Instance.player.GetTitanium().ToString("n0"); }
        if (uranium)  { uranium.text = PlayerManager.Instance.player.GetUranium().ToString("n0"); }
        if (credits)  { credits.text = PlayerManager.Instance.player.GetCredits().ToString("n0"); }
    }


}
