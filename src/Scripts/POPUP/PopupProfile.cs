/*
 * Fills the profile labels from the local player's data, then immediately calls
 * AllianceDataReceived. That shows trophies and either the alliance panel or the no-alliance
 * panel. An allianceId of 0 means no alliance. Loading starts visible and both panels start
 * hidden, and AllianceDataReceived switches them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public sealed class PopupProfile : BaseClosablePopup
{
	public Text lblPlayerName;
	public Text lblPower;
	public Text lblDefenseLevel;
	public Text lblTrophies;
	public Text lblCollections;
	public Image playerIcon;
	public Text lblAllianceName;
	public Text lblAllianceLevel;
	public Text lblRank;
	public GameObject alliancePanel;
	public GameObject loading;
	public GameObject noAlliancePanel;
	public FlagConstructor flag;
	private Action _closeCallback;

	public void Init(Action closeCallback)
	{
		_closeCallback = closeCallback;

		lblPlayerName.text = PlayerManager.Instance.GetPlayerName();
		lblDefenseLevel.text = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE).ToString();
		lblPower.text = PlayerManager.Instance.player.totalPower.ToString();
		lblCollections.text = String.Format("{0}/{1}", PlayerManager.Instance.player.completedTitans.Count, GameDataManager.Instance.titanTypes.Count);
		playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(PlayerManager.Instance.player.allianceData.icon);
		// A placeholder shown until AllianceDataReceived replaces it with the trophy count.
		lblTrophies.text = "---";
			
		loading.gameObject.SetActive(true);
		alliancePanel.gameObject.SetActive(false);
		noAlliancePanel.gameObject.SetActive(false);
			
		ObmelorDictionary<string, string> dict = new ObmelorDictionary<string, string>();
		dict["player"] = ConnectionManager.userID;

		AllianceDataReceived();
	}
		
	public void AllianceDataReceived()
	{
		loading.gameObject.SetActive(false);
		lblTrophies.text = PlayerManager.Instance.player.trophies.ToString();

		if (PlayerManager.Instance.player.allianceData.allianceId == 0)
		{
			alliancePanel.gameObject.SetActive(false);
			noAlliancePanel.gameObject.SetActive(true);
		}
		else
		{
			alliancePanel.gameObject.SetActive(true);
			noAlliancePanel.gameObject.SetActive(false);
			lblAllianceName.text = PlayerManager.Instance.player.allianceData.allianceName;
			lblAllianceLevel.text = "1";
			// The rank is shown through a localization key built from the rank value.
			lblRank.text = LocalizationManager.Instance.GetText("tid_rank_" + PlayerManager.Instance.player.allianceData.rank);
			FlagAlliance flag = PlayerManager.Instance.player.allianceFlag;
			this.flag.Init(flag);
		}
	}
		
	public void AllianceDataFailed(string response)
	{
		Debug.Log(response);
	}

	/// <summary>
	/// Closes this popup before opening the profile editor.
	/// </summary>
	public void EditPressed()
	{
		ClosePressed();
		PopupManager.Instance.ShowPopupCreateProfile(null);
	}

	/// <summary>
	/// Closes, then returns true to the caller in the base class.
	/// </summary>
	public override bool ClosePressedHandler()
	{
		ClosePressed();
		return true;
	}

	public void ClosePressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		// Called without a null check, so Init must have been given a non-null callback.
		_closeCallback();
	}
}
