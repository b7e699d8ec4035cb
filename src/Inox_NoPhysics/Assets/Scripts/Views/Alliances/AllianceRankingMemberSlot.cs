/*
 * Shows one member row of the alliance ranking screen: the name, power, icon and localized rank
 * with a rank-coloured gradient. Its send button is forwarded to the ranking screen and its info
 * button to the popup manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceRankingMemberSlot : MonoBehaviour {

	public GameObject all;
	public LayoutElement layout;
	public Image imgPower;
    public Text lblFlags;
	public Text lblRank;
	public Text lblName;
	public Image imgIcon;
	public Button btnSend;

	private AlliancePlayer player;
	private MyAllianceRankingScreen controller;
	private bool invite;

	private void OnDestroy() {
		all = null;
		layout = null;
		lblFlags = null;
		lblRank = null;
		lblName = null;
		player = null;
		controller = null;
	    CleanUpUtils.CleanUp(ref imgPower);
		CleanUpUtils.CleanUp(ref imgIcon);
		CleanUpUtils.CleanUp(ref btnSend);
	}

	/// <summary>
	/// When last is true, the row's preferred height is set to 35, and MakeBig sets it to 335;
	/// other rows keep their prefab height.
	/// </summary>
	public void Init(AlliancePlayer aPlayer, bool last, MyAllianceRankingScreen aController)
	{
		player = aPlayer;
		controller = aController;
		all.SetActive(true);
		lblName.text = player.playerName;
		lblFlags.text = player.power.ToString();
		UpdateRank();
		imgIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(player.icon);
		if (last) {
			layout.preferredHeight = 35;
		}
	}

	public void MakeBig()
	{
		layout.preferredHeight = 335;
	}

	/// <summary>
	/// Returns 0 when invite is set, otherwise the member's power.
	/// </summary>
	public int GetPower() {
		if (invite) {
			return 0;
		}
		return player.power;
	}

	/// <summary>
	/// The rank is cast to PlayerTidRanks and its lowercased name is used as the localization key,
	/// so the two enums must line up by value. A rank outside the four cases keeps the label's
	/// current gradient colours.
	/// </summary>
	private void UpdateRank() {
		lblRank.text = LocalizationManager.Instance.GetText(((PlayerTidRanks)player.rank).ToString().ToLower());

		switch (player.rank) {		
		case AlliancePlayer.PlayerAllianceRanks.LEADER:
			// Each colours array is read at index 0 for the top colour and index 1 for the bottom,
			// so it needs at least two entries.
			lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank1[0];
			lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank1[1];
			break;
		case AlliancePlayer.PlayerAllianceRanks.COLEADER:
			lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank2[0];
			lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank2[1];
			break;
		case AlliancePlayer.PlayerAllianceRanks.OFFICER:
			lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank3[0];
			lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank3[1];
			break;
		case AlliancePlayer.PlayerAllianceRanks.MEMBER:
			lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank4[0];
			lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank4[1];
			break;
		}
	}

	public void SendPressed()
	{
		controller.SendPressed(player);
	}

	public void InfoPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		// int.Parse throws a FormatException if playerId is not a plain integer string.
		PopupManager.Instance.ShowOffTooltip(int.Parse(player.playerId), player.icon);
	}
}
