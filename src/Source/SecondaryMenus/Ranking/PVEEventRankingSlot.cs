/*
 * Fills one row of the PvE event ranking with the player's icon, badge, name, power, position and
 * points. The JSON overload pulls those values out and forwards them to the typed Init. The player
 * id and icon are kept so the info button can open that player's tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PVEEventRankingSlot : MonoBehaviour
{
	const string kPointsFormat = "tid_pveevent_points";

	public Image PlayerImg;
	public GameObject[] BadgesArray;
	public Text PlayerNameTxt;
	public Text TotalPowerTxt;
	public Text RankingPositionTxt;
	public Text PointsTxt;

	int _playerId;
	int _playerIcon;

	#region Public methods
	public void Init(JSONClass json, int position)
	{
		Init(json["player"].AsInt, json["icon"].AsInt, position, json["name"].Value, json["power"].AsUInt, json["points"].AsInt);
	}

	public void Init(int playerId, int iconId, int position, string playerName, uint power, int points)
	{
		_playerId = playerId;
		_playerIcon = iconId;
		PlayerImg.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(_playerIcon);
		// position is zero-based. For example, 0 shows the first badge and "1", and 5 shows the
		// fourth badge and "6".
		int bgPosition = position + 1;
		BadgesArray[0].SetActive(bgPosition == 1);
		BadgesArray[1].SetActive(bgPosition == 2);
		BadgesArray[2].SetActive(bgPosition == 3);
		BadgesArray[3].SetActive(bgPosition > 3);
		PlayerNameTxt.text = playerName;
		TotalPowerTxt.text = power.ToString("n0");
		RankingPositionTxt.text = bgPosition.ToString("n0");
		// The localized text is used as a format string, with the formatted points as {0}.
		PointsTxt.text = string.Format(LocalizationManager.Instance.GetText(kPointsFormat), points.ToString("n0"));
	}

	public void OnInfoButtonTouch()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		PopupManager.Instance.ShowOffTooltip(_playerId, _playerIcon);
	}
	#endregion
}
