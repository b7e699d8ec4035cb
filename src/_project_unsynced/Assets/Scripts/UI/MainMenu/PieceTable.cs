/*
 * Fills a piece's stats rows with thousands separators and no decimals. It shows only the damage
 * row for arms and only the armor row otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class PieceTable : MonoBehaviour
{
    public Text lblArmor;
    public Text lblDamage;
    public Image pieceImg;

    public void SetStats(PlayerTitanPart ptp)
    {
        lblArmor.text = ptp.armor.ToString("n0");
        lblDamage.text = ptp.damage.ToString("n0");
        lblArmor.transform.parent.gameObject.SetActive(ptp.titanPart.partType != TitanPartType.ARM);
        lblDamage.transform.parent.gameObject.SetActive(ptp.titanPart.partType == TitanPartType.ARM);
    }
}
