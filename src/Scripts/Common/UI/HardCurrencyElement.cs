/*
 * Shows a credit amount with group separators and, when checkAvailable is set, colours it green if
 * the player's credits cover it and red if they do not.
 */
using UnityEngine;
using UnityEngine.UI;


public class HardCurrencyElement : MonoBehaviour
{

    public Text lbl;
    public Color initialColor;
    void Start() {
        initialColor = lbl.color;
    }

    public void SetValues(int credits, bool checkAvailable) {
        // The n0 format uses group separators and no decimals, so 12500 shows as 12,500 under an
        // English culture.
        lbl.text = credits.ToString("n0");
        if (checkAvailable) {
            int playerCredits = PlayerManager.Instance.player.GetCredits();
            lbl.color = (playerCredits >= credits) ? Color.green : Color.red;
        }
    }
}
