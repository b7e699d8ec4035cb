/*
 * Fills one alliance row of the rankings list from a JSON object and reports a tap back to the
 * rankings panel with that alliance's id.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AllianceRankingsGridBar : MonoBehaviour {

	public GameObject all;
	public Text lblName;
	public Text lblLevel;
	public Text lblMembers;
	public Text lblFlags;
	public Text lblWonders;
	public Button btDefenses;

	public FlagConstructor flag;
	public GameObject[] places;
	public Text lblPlace;

	private AllianceRankingsPanel controller;
	private JSONClass data;

	private void OnDestroy() {
		all = null;
		lblName = null;
		lblLevel = null;
		lblMembers = null;
		lblFlags = null;
		lblWonders = null;
		flag = null;
		lblPlace = null;
		controller = null;
		data = null;
		CleanUpUtils.CleanUp(ref btDefenses);
		CleanUpUtils.CleanUp(ref places);
	}

	/// <summary>
	/// Reads name, level, members, flag, power and wonders from the JSON. Power is formatted with
	/// n0 group separators, so 12345 becomes 12,345 in an English culture.
	/// </summary>
	public void Init(JSONClass json, AllianceRankingsPanel aController, int place)
	{
		data = json;
		controller = aController;
		all.SetActive(true);
		Debug.Log(json.ToString());
		lblName.text = json["name"].Value;
		lblLevel.text = json["level"].Value;
		lblMembers.text = json["members"].Value;
		flag.Init(new FlagAlliance(json["flag"].Value));
		lblFlags.text = json["power"].AsInt.ToString("n0");
    	lblWonders.text = json["wonders"].Value;

		SetPlace(place);
	}

	/// <summary>
	/// Places 1 to 3 light their own marker at index 0 to 2. Any other place, including 0 or a
	/// negative value, uses index 3 and shows the number in lblPlace, so places needs at least four
	/// entries.
	/// </summary>
	private void SetPlace(int place) {
		foreach (GameObject g in places) {
			g.SetActive(false);
		}
		switch (place) {
		case 1:
			places[0].SetActive(true);
			break;
		case 2:
			places[1].SetActive(true);
			break;
		case 3:
			places[2].SetActive(true);
			break;
		default:
			places[3].SetActive(true);
			lblPlace.text = place.ToString();
			break;
		}
	}

	public void Pressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		// The id is the alliance key of the stored JSON, read as an int.
		controller.AlliancePressed(data["alliance"].AsInt);
	}

	public void DefensesPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
	}
}
