/*
 * Init writes "<localized sector> n/last" into the map's sector text. The id is zero-based, so id
 * 2 shows 3.
 */
using UnityEngine;

public class SectorControl : MonoBehaviour
{
	public int id;

	public void Init()
	{
		SingleMapController.instance.sectorNumberText.text = LocalizationManager.Instance.GetText("tid_pve_sector") + " " + (id + 1) + "/" + SingleMapController.instance.lastSector;
	}
}
