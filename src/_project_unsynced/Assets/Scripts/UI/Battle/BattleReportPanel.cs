/*
 * Fills a post-battle reward report from a PVPResultData. Init takes each of three reward kinds
 * (artifacts, titan parts, titans) and shows either its "none" label or its container. It then
 * fills the container's pre-made child slots in order and hides any spare ones. It finishes with
 * the titanium, uranium and power totals. ClosePressed only deactivates the panel, so a later Init
 * can reuse the same slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleReportPanel : MonoBehaviour
{
    public Text lblNoArtifacts, lblNoPieces, lblNoTitans;
    public GameObject rootArtifacts;
    public GameObject rootPieces;
    public GameObject rootTitans;
    public Text lblTitanium;
    public Text lblUranium;
    public Text lblPower;

    void OnDestroy()
    {
        lblNoArtifacts = null;
        lblNoPieces = null;
        lblNoTitans = null;
        rootArtifacts = null;
        rootPieces = null;
        rootTitans = null;
        lblTitanium = null;
        lblUranium = null;
    }    

    public void Init( PVPResultData data )
    {
        // Each "none" label and its container switch on opposite conditions, so exactly one of the
        // pair is visible per reward kind.
        lblNoArtifacts.gameObject.SetActive(data.artifacts.Count == 0);
        lblNoPieces.gameObject.SetActive(data.titanParts.Count == 0);
        lblNoTitans.gameObject.SetActive(data.titanData.Count == 0);

        rootArtifacts.gameObject.SetActive(data.artifacts.Count != 0);
        rootPieces.gameObject.SetActive(data.titanParts.Count != 0);
        rootTitans.gameObject.SetActive(data.titanData.Count != 0);

        // Slots are the existing children, matched by index: with 2 artifacts and 5 children,
        // children 0 and 1 are filled and 2 to 4 are hidden. Entries beyond the child count get no
        // slot.
        for (int i = 0; i < rootArtifacts.transform.childCount; i++)
        {
            var go = rootArtifacts.transform.GetChild(i).gameObject;
            if (i < data.artifacts.Count)
            {
                go.gameObject.SetActive(true);
                // Each slot must contain the child path Frame/Mask/Icon holding an Image. The icon
                // is chosen only by the artifact's rarity.
                go.transform.Find("Frame").Find("Mask").Find("Icon").GetComponent<Image>().sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(data.artifacts[i].rarity);
            }
            else
            {
                go.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < rootPieces.transform.childCount; i++)
        {
            var go = rootPieces.transform.GetChild(i).gameObject;
            if (i < data.titanParts.Count)
            {
                go.gameObject.SetActive(true);
                // A null controller and aHidden false make CardPiece show the part face-up with no
                // reveal effects.
                go.GetComponent<CardPiece>().Init(data.titanParts[i], null, false);
            }
            else
            {
                go.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < rootTitans.transform.childCount; i++)
        {
            var go = rootTitans.transform.GetChild(i).gameObject;
            if (i < data.titanData.Count)
            {
                go.gameObject.SetActive(true);
                go.GetComponent<BattleResultTitan>().Init(data.titanData[i]);
            }
            else
            {
                go.gameObject.SetActive(false);
            }
        }

        // "n0" formats with group separators and no decimals, e.g. 12345 becomes "12,345" under an
        // English culture.
        lblTitanium.text = data.t.ToString("n0");
        lblUranium.text = data.u.ToString("n0");
        lblPower.text = data.total_power.ToString("n0");
    }

    public void ClosePressed()
    {
        gameObject.SetActive(false);
    }
}
