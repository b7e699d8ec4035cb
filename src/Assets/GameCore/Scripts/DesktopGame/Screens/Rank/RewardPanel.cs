/*
 * Shows the reward for a final ranking position and grants it. GetReward picks the reward bracket.
 * Init displays credits, titanium, uranium, a titan piece and pilots, then adds the resources and
 * piece to the player, saves, refreshes the top bar and sends the claim command.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class RewardPanel : MonoBehaviour
{
	public GameObject pieceRoot;
	public CardPiece piece;
	public GameObject creditsRoot;
	public Text lblCredits;
	public GameObject titaniumRoot;
	public Text lblTitanium;
	public GameObject uraniumRoot;
	public Text lblUranium;
	public GameObject pilotsRoot;
	public Image pilotImage;
	public Text lblPilotAmount;
	public Text lblPosition;

	/// <summary>
	/// Looks up the table as "rewards_&lt;ranking&gt;", then the bare ranking name, then "rewards".
	/// Each entry's key is the lowest position of a bracket and position_max is the highest, so key
	/// "4" with position_max 10 matches positions 4 to 10. Returns null when no bracket matches.
	/// </summary>
	JSONClass GetReward(string ranking, int position)
	{
		ObmelorDictionary<string, JSONClass> dic;

		if (GameDataManager.Instance.pvpRewards.ContainsKey("rewards_" + ranking))
		{
			dic = GameDataManager.Instance.pvpRewards["rewards_" + ranking];
		}
		else if (GameDataManager.Instance.pvpRewards.ContainsKey(ranking))
		{
			dic = GameDataManager.Instance.pvpRewards[ranking];
		}
		else
		{
			dic = GameDataManager.Instance.pvpRewards["rewards"];
		}

		foreach (KeyValuePair<string, JSONClass> item in dic)
		{
			if (position >= int.Parse(item.Key) && position <= item.Value["position_max"].AsInt)
			{
				return item.Value;
			}
		}

		return null;
	}

	public void Init(string ranking, int position)
	{
		var pvpRewards = GetReward(ranking, position);
		var showPiece = false;

		lblPosition.text = LocalizationManager.Instance.GetText("tid_ranking_reward_position", position);

		creditsRoot.gameObject.SetActive(pvpRewards["c"].AsInt != 0);
		lblCredits.text = pvpRewards["c"].Value;

		titaniumRoot.gameObject.SetActive(pvpRewards["t"].AsInt != 0);
		lblTitanium.text = pvpRewards["t"].Value;

		uraniumRoot.gameObject.SetActive(pvpRewards["u"].AsInt != 0);
		lblUranium.text = pvpRewards["u"].Value;

		if (pvpRewards["pieces"].Count > 0)
		{
			showPiece = true;
			pieceRoot.gameObject.SetActive(true);
			piece.Init(PlayerTitanPart.CreateFromTitanJSON(pvpRewards["pieces"].AsObject, false), null, false, 0.3f, 0);
		}
		else
		{
			pieceRoot.gameObject.SetActive(false);
		}

		if (pvpRewards["pilots"].Count > 0)
		{
			pilotsRoot.gameObject.SetActive(true);

			// Every pilot entry overwrites the same image and label, so with several entries only
			// the last is shown.
			foreach (KeyValuePair<string, JSONNode> item in pvpRewards["pilots"].AsObject)
			{
				pilotImage.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(item.Key);
				lblPilotAmount.text = item.Value;
			}
		}
		else
		{
			pilotsRoot.gameObject.SetActive(false);
		}

		// The resources go to the player before saving, and the claim command below is sent after
		// the local save.
		PlayerManager.Instance.player.AddResources(pvpRewards["t"].AsInt, pvpRewards["u"].AsInt, pvpRewards["c"].AsInt, false, "pvp_claim", "pvp", false);

		PlayerTitanPart part = null;

		if (showPiece)
		{
			part = PlayerTitanPart.CreateFromTitanJSON(pvpRewards["pieces"].AsObject, true);
			bool dummy = false;
			PlayerManager.Instance.player.AddTitanPart(part, ref dummy);
		}

		PlayerManager.Instance.player.SaveData();
		MegaManager.Instance.topBar.UpdateTopBar();

		CommandManager.Instance.SendPVPClaimCommand(ranking, part);
	}
}
