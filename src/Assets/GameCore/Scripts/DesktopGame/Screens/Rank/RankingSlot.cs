/*
 * One row of the ranking list, used for leaderboard entries and for the player's own row.
 * RankingPanel gives it a position and a JSON entry. Init switches between the player and alliance
 * layouts, shows a medal badge for the top three, and keeps the entry, so the icon and flag
 * buttons can open a player tooltip or the panel's alliance view.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class RankingSlot : MonoBehaviour
{
	public Text lblPosition;

	public Text lblTrophies;

	public Image bg;

	// Player
	public Image playerIcon;
	public Text lblName;
	public Text lblPower;

	// Alliance
	public Image imgMembers;
	public Text lblMembers;
	public FlagConstructor flag;

	public JSONClass data;
	public Sprite[] bgs;

	string _mapName;
	int _level;

	public Image[] badges;
	RankingPanel controller;

	int allianceId;

	void OnDestroy()
	{
		lblName = null;
		lblPower = null;
		data = null;

		lblName = null;
		lblPower = null;
		data = null;

		CleanUpUtils.CleanUp(ref bg);
		CleanUpUtils.CleanUp(ref bgs);
		CleanUpUtils.CleanUp(ref badges);
	}

	public void Init(RankingPanel controller, int aPosition, JSONClass obj, bool isAlliance)
	{
		data = obj;

		this.controller = controller;

		imgMembers.gameObject.SetActive(isAlliance);
		playerIcon.gameObject.SetActive(!isAlliance);
		flag.gameObject.SetActive(isAlliance);

		// Only alliance rows read flag, members and alliance id, and the flag button relies on
		// that id.
		if (isAlliance)
		{
			flag.Init(new FlagAlliance(data["flag"].Value));
			lblMembers.text = data["members"].Value;
			allianceId = data["alliance"].AsInt;
		}

		lblPosition.text = aPosition.ToString("n0");
		// Positions 1 to 3 show only their badge. Position 4 and above show the number with the
		// fourth badge.
		lblPosition.gameObject.SetActive(aPosition > 3);

		lblTrophies.text = data["trophies"].AsInt.ToString("n0");
		lblName.text = data["name"].Value;

		badges[0].gameObject.SetActive(aPosition == 1);
		badges[1].gameObject.SetActive(aPosition == 2);
		badges[2].gameObject.SetActive(aPosition == 3);
		badges[3].gameObject.SetActive(aPosition > 3);

		_mapName = data["player"].Value + "_" + data["map"].Value;

		if (lblPower != null)
		{
			lblPower.text = data["power"].AsInt.ToString("n0");
		}

		if (playerIcon != null)
		{
			playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(data["icon"].AsInt);
		}
	}

	public void PlayerIconPressed()
	{
		// Rows whose "player" value reads as 0, such as the own row RankingPanel builds, do
		// nothing when pressed.
		if (data["player"].AsInt != 0)
		{
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
			PopupManager.Instance.ShowOffTooltip(data["player"].AsInt, data["icon"].AsInt);
		}
	}

	public void AllianceFlagPressed()
	{
		controller.AlliancePressed(allianceId);
	}
}
