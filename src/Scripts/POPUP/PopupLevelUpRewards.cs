/*
 * Grants the rewards for one level-up step and then plays them in as a carousel of cards. Init
 * applies every reward to the player first and records it in the toAdd collections. It then sends
 * the level-up command with the uids of any rolled titan parts and starts StartAnimation.
 * StartAnimation only clones and displays one card per recorded reward, and enables the Collect
 * button when it finishes. CollectPressed re-runs Init for the next pending level until the count
 * held in much reaches one, then closes through the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class PopupLevelUpRewards : MonoBehaviour
{
	public Button btnCollect;
	public Transform dummyStart;
	public Transform dummyEnd;
	public GameObject arrowRight;
	public GameObject arrowLeft;
	public Transform content;
	public GameObject piece;
	public GameObject artifact;
	public GameObject pilot;
	public GameObject resources;
	public GameObject speedup;
	public GameObject unlock;
	public GameObject building;
	public GridLayoutGroup grid;
	public ScrollRect scroll;
	public Text lblLevel;
	private Action callback;
	/// <summary>
	/// Static, so the count of pending levels is shared by every instance of this popup;
	/// CollectPressed lowers it by one for each level shown.
	/// </summary>
	private static int much;
	public Transform wings;
	private int level;
	private float resFactor;
	private float moveDistance;
	/// <summary>
	/// The toAdd collections hold what Init has already granted, so StartAnimation can display it
	/// without granting it again; Init replaces them on each call.
	/// </summary>
	private List<PlayerTitanPart> toAddPieces;
	private List<Artifact> toAddArtifacts;
	private List<string> toAddPilots;
	private int toAddT;
	private int toAddU;
	private int toAddC;
	private ObmelorDictionary<int,int> toAddSpeedUps;
	private List<string> toAddUnlocked;
	private ObmelorDictionary<string,int> toAddBuildings;
	/// <summary>
	/// Cloned reward slots from the last run, destroyed at the start of the next Init so cards from
	/// the previous level do not pile up in the grid.
	/// </summary>
	private List<GameObject> slotsToDestory;
	/// <summary>
	/// Uids of titan parts rolled by RollPressed, sent to the server in the level-up command.
	/// </summary>
	private List<string> ptpUids;

	public void Init(int level, int amuch, Action callback = null)
	{
		// Null only on the first Init, before any slots have been cloned.
		if(slotsToDestory != null)
		{
			foreach(GameObject obj in slotsToDestory)
			{
				Destroy(obj);
			}
		}

		// Collect stays disabled until StartAnimation finishes, so CollectPressed cannot start the
		// next level while cards are still animating.
		btnCollect.interactable = false;

		dummyStart.gameObject.SetActive(false);
		dummyEnd.gameObject.SetActive(false);

		slotsToDestory = new List<GameObject>();

		toAddPieces = new List<PlayerTitanPart>();
		toAddArtifacts = new List<Artifact>();
		toAddPilots = new List<string>();
		toAddT = 0;
		toAddU = 0;
		toAddC = 0;
		toAddSpeedUps = new ObmelorDictionary<int, int>();
		toAddUnlocked = new List<string>();
		toAddBuildings = new ObmelorDictionary<string, int>();

		ptpUids = new List<string>();

		scroll.enabled = false;

		// The label shows the level being rewarded in this step. For example, with level 10 and
		// much 3 it shows 8 and reads rewards from playerXp[8]. Collect then shows 9 with much 2,
		// and 10 with much 1, after which Collect closes.
		much = amuch;
		lblLevel.text = ((level+1)-much).ToString();
		this.callback = callback;
		this.level = level;

		// Resets the scale and stops any running tween first, so the 3x-to-1x pop-in starts from a
		// known state when Init runs again.
		wings.localScale = Vector3.one;
		iTween.Stop(wings.gameObject);
		iTween.ScaleFrom(wings.gameObject, iTween.Hash("scale", Vector3.one*3.0f, "time", 0.35f, "easetype", iTween.EaseType.easeInQuad, "ignoretimescale", true));

		// resFactor converts physical pixels to reference-width units, so Screen.width*resFactor
		// is just the reference width. For example, with a reference width of 720 and cells 300
		// wide, moveDistance is 360 - 150 = 210.
		resFactor = (float)Constants.ScreenWidth / (float)Screen.width;
		moveDistance = (Screen.width*resFactor)/2.0f - grid.cellSize.x/2.0f;
		grid.spacing = new Vector2(moveDistance, 300.0f);

		// If the content is anchored at the left, offsetting it by moveDistance puts the first
		// cell's centre at half the reference width.
		content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance, -22.0f); //-22 is vertical

		// The next entry holds the rewards; the previous entry is read only for its unlock bits.
		PlayerLevel nextLevel = GameDataManager.Instance.playerXp[level+1-much];
		PlayerLevel lastLevel = GameDataManager.Instance.playerXp[level-much];

		// Each forge key is parsed as a forge type and its value gives the number of rolls; each
		// roll grants its result at once through RollPressed.
		foreach(KeyValuePair<string, JSONNode> kvp in nextLevel.forge)
		{
			for(int i = 0; i < kvp.Value.AsInt; i++)
			{
				RollPressed(int.Parse(kvp.Key));
			}
		}

		// The key is upper-cased to match an ArtifactRarity name. One Artifact instance is created
		// per rarity and added once for each unit of the count.
		foreach(KeyValuePair<string, JSONNode> kvp in nextLevel.artifacts)
		{
			Artifact a = new Artifact((ArtifactRarity)Enum.Parse(typeof(ArtifactRarity), kvp.Key.ToUpper()));
			for(int i = 0; i < kvp.Value.AsInt; i++)
			{
				toAddArtifacts.Add(a);
				PlayerManager.Instance.player.AddArtifact(a, 1);
			}
		}

		foreach(KeyValuePair<string, JSONNode> kvp in nextLevel.pilots)
		{
			string pilot = kvp.Key;
			for(int i = 0; i < kvp.Value.AsInt; i++)
			{
				toAddPilots.Add(pilot);
				PlayerManager.Instance.player.AddCards(pilot, 1, true);
			}
		}

		// Keys t, u and c each make one AddResources call for that single resource. Any other key
		// is ignored.
		foreach(KeyValuePair<string, JSONNode> kvp in nextLevel.resources)
		{
			if(kvp.Key == "t")
			{
				toAddT = kvp.Value.AsInt;
				PlayerManager.Instance.player.AddResources(toAddT, 0, 0, false, "level_up_reward", "levelup", false);
			}else if(kvp.Key == "u"){
				toAddU = kvp.Value.AsInt;
				PlayerManager.Instance.player.AddResources(0, toAddU, 0, false, "level_up_reward", "levelup", false);
			}else if(kvp.Key == "c"){
				toAddC = kvp.Value.AsInt;
				PlayerManager.Instance.player.AddResources(0, 0, toAddC, false, "level_up_reward", "levelup", false);
			}
		}

		// The key is a speed-up type parsed as an int, and the value is how many of that type to
		// grant.
		foreach(KeyValuePair<string, JSONNode> kvp in nextLevel.speedUps)
		{
			int i = int.Parse(kvp.Key);
			toAddSpeedUps.Add(i, kvp.Value.AsInt);
			PlayerManager.Instance.player.AddSpeedUp(i, kvp.Value.AsInt);
		}

		// Records the unlock when the autobattle bit is clear in the next level's unlock mask and
		// set in the previous level's mask.
		if(!Tools.IsBitSet(nextLevel.unlock, GameDataManager.Instance.unlocksBitValues["autobattle"]-1) &&
		    Tools.IsBitSet(lastLevel.unlock, GameDataManager.Instance.unlocksBitValues["autobattle"]-1))
		{
			toAddUnlocked.Add("autobattle");
			PlayerManager.Instance.player.autoBattleUnlocked = true;
		}

		// This must come after the forge loop, because only RollPressed fills ptpUids.
		CommandManager.Instance.SendPlayerLevelUpCommand(ptpUids.ToArray());

        PlayerManager.Instance.player.goals.CheckPlayerLevelAchievement();

        int playerLevel = PlayerManager.Instance.player.Level;
        // For every level-up offer whose level equals the player's current Level, stamps the
        // current time under that level's key. This uses the player's Level, not the step shown on
        // the label.
        foreach(KeyValuePair<string, JSONClass> kvp in GameDataManager.Instance.offers[OfferTypes.PLAYER_LEVEL_UP])
        {
            if (kvp.Value["level"].AsInt == playerLevel)
            {
                PlayerManager.Instance.player.offers[OfferTypes.PLAYER_LEVEL_UP][playerLevel.ToString()] = Utils.GetTimestamp();
            }
        }

		StartCoroutine(StartAnimation());
	}

	/// <summary>
	/// Each reward card follows the same steps. It clones the template's parent slot under the
	/// template's grandparent and copies the local transform. It registers the clone for later
	/// destruction, then initialises its card with the 0.4 s and 0.2 s values. Next it jumps the
	/// content right by moveDistance, half a cell and 65 scaled units, and tweens its x back to 0
	/// in 0.2 s. It then waits 1.2 s of real time. The tweens ignore time scale and the waits use
	/// real seconds, so the sequence still runs when game time is paused.
	/// </summary>
	private IEnumerator StartAnimation()
	{
		scroll.enabled = false;
		arrowRight.SetActive(false);
		arrowLeft.SetActive(false);

		float toAdd = 65.0f*resFactor;
		float animT_1 = 0.2f;
		float animT_2 = 1.2f;
		float animT_3 = 0.4f;
		float animT_4 = animT_1;

		foreach(PlayerTitanPart ptp in toAddPieces)
		{
			GameObject pieceObj = ObjectsInstantiator.LoadObject((piece.transform.parent).gameObject);
			pieceObj.transform.SetParent(piece.transform.parent.parent);
			pieceObj.transform.localScale = piece.transform.parent.localScale;
			pieceObj.transform.localRotation = piece.transform.parent.localRotation;
			pieceObj.transform.localPosition = piece.transform.parent.localPosition;

			pieceObj.SetActive(true);
			slotsToDestory.Add(pieceObj);

			pieceObj.transform.Find("FullCardPiece").GetComponent<FullCardPiece>().Init(ptp, null, true, false, animT_3, animT_4);
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2.0f + toAdd, -22.0f);
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			moveTarget.x = 0.0f;
        	iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInQuad, "islocal", true));

			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		foreach(Artifact a in toAddArtifacts)
		{
			GameObject artifactObj = ObjectsInstantiator.LoadObject((artifact.transform.parent).gameObject);
			artifactObj.transform.SetParent(artifact.transform.parent.parent);
			artifactObj.transform.localScale = artifact.transform.parent.localScale;
			artifactObj.transform.localRotation = artifact.transform.parent.localRotation;
			artifactObj.transform.localPosition = artifact.transform.parent.localPosition;

			artifactObj.SetActive(true);
			slotsToDestory.Add(artifactObj);

			artifactObj.transform.Find("FullArtifact").GetComponent<FullCardArtifact>().Init(a, true, true, animT_3, animT_4);
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2.0f + toAdd, -22.0f);
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			moveTarget.x = 0.0f;
        	iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));

			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		foreach(string p in toAddPilots)
		{
			GameObject pilotObj = ObjectsInstantiator.LoadObject((pilot.transform.parent).gameObject);
			pilotObj.transform.SetParent(pilot.transform.parent.parent);
			pilotObj.transform.localScale = pilot.transform.parent.localScale;
			pilotObj.transform.localRotation = pilot.transform.parent.localRotation;
			pilotObj.transform.localPosition = pilot.transform.parent.localPosition;

			pilotObj.SetActive(true);
			slotsToDestory.Add(pilotObj);

			pilotObj.transform.Find("FullPilot").GetComponent<FullPilotCard>().Init(p, true, false, animT_3, animT_4);
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2.0f + toAdd, -22.0f);
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			moveTarget.x = 0.0f;
        	iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));

			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		// Each resource type with a positive amount gets its own card; a zero amount shows none.
		if(toAddT > 0)
		{
			GameObject resourcObj = ObjectsInstantiator.LoadObject((resources.transform.parent).gameObject);
			resourcObj.transform.SetParent(resources.transform.parent.parent);
			resourcObj.transform.localScale = resources.transform.parent.localScale;
			resourcObj.transform.localRotation = resources.transform.parent.localRotation;
			resourcObj.transform.localPosition = resources.transform.parent.localPosition;

			resourcObj.SetActive(true);
			slotsToDestory.Add(resourcObj);

			resourcObj.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(toAddT, 0, 0, true, animT_3, animT_4, null);
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2.0f + toAdd, -22.0f);
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			moveTarget.x = 0.0f;
        	iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));

			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		if(toAddU > 0)
		{
			GameObject resourcObj = ObjectsInstantiator.LoadObject((resources.transform.parent).gameObject);
			resourcObj.transform.SetParent(resources.transform.parent.parent);
			resourcObj.transform.localScale = resources.transform.parent.localScale;
			resourcObj.transform.localRotation = resources.transform.parent.localRotation;
			resourcObj.transform.localPosition = resources.transform.parent.localPosition;

			resourcObj.SetActive(true);
			slotsToDestory.Add(resourcObj);

			resourcObj.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(0, toAddU, 0, true, animT_3, animT_4, null);
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2.0f + toAdd, -22.0f);
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			moveTarget.x = 0.0f;
        	iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));

			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		if(toAddC > 0)
		{
			GameObject resourcObj = ObjectsInstantiator.LoadObject((resources.transform.parent).gameObject);
			resourcObj.transform.SetParent(resources.transform.parent.parent);
			resourcObj.transform.localScale = resources.transform.parent.localScale;
			resourcObj.transform.localRotation = resources.transform.parent.localRotation;
			resourcObj.transform.localPosition = resources.transform.parent.localPosition;

			resourcObj.SetActive(true);
			slotsToDestory.Add(resourcObj);

			resourcObj.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(0, 0, toAddC, true, animT_3, animT_4, null);
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2.0f + toAdd, -22.0f);
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			moveTarget.x = 0.0f;
        	iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));

			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		foreach(KeyValuePair<int, int> kvp in toAddSpeedUps)
		{
			GameObject speedupObj = ObjectsInstantiator.LoadObject((speedup.transform.parent).gameObject);
			speedupObj.transform.SetParent(speedup.transform.parent.parent);
			speedupObj.transform.localScale = speedup.transform.parent.localScale;
			speedupObj.transform.localRotation = speedup.transform.parent.localRotation;
			speedupObj.transform.localPosition = speedup.transform.parent.localPosition;

			speedupObj.SetActive(true);
			slotsToDestory.Add(speedupObj);

			speedupObj.transform.Find("FullSpeedUpCard").GetComponent<FullSpeedUpCard>().Init(kvp.Key, kvp.Value, true, animT_3, animT_4);
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2.0f + toAdd, -22.0f);
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			moveTarget.x = 0.0f;
        	iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));

			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		foreach(string s in toAddUnlocked)
		{
			GameObject obj = ObjectsInstantiator.LoadObject((unlock.transform.parent).gameObject);
			obj.transform.SetParent(unlock.transform.parent.parent);
			obj.transform.localScale = unlock.transform.parent.localScale;
			obj.transform.localRotation = unlock.transform.parent.localRotation;
			obj.transform.localPosition = unlock.transform.parent.localPosition;

			obj.SetActive(true);
			slotsToDestory.Add(obj);

			obj.transform.Find("FullUnlockCard").GetComponent<FullUnlockCard>().Init(s, true, animT_3, animT_4);
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2.0f + toAdd, -22.0f);
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			moveTarget.x = 0.0f;
        	iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));

			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		foreach(KeyValuePair<string, int> kvp in toAddBuildings)
		{
			GameObject obj = ObjectsInstantiator.LoadObject((building.transform.parent).gameObject);
			obj.transform.SetParent(building.transform.parent.parent);
			obj.transform.localScale = building.transform.parent.localScale;
			obj.transform.localRotation = building.transform.parent.localRotation;
			obj.transform.localPosition = building.transform.parent.localPosition;

			obj.SetActive(true);
			slotsToDestory.Add(obj);

			obj.transform.Find("FullBuildingCard").GetComponent<FullBuildingCard>().Init(kvp.Key, kvp.Value, true, animT_3, animT_4);
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2.0f + toAdd, -22.0f);
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			moveTarget.x = 0.0f;
        	iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));

			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		// After the last card, the dummy cells become the first and last children of the grid so
		// its ends can scroll. Scrolling is re-enabled and set to the right end.
		arrowLeft.SetActive(true);
		arrowRight.SetActive(true);

		dummyStart.gameObject.SetActive(true);
		dummyEnd.gameObject.SetActive(true);
		dummyStart.SetAsFirstSibling();
		dummyEnd.SetAsLastSibling();

		btnCollect.interactable = true;

		scroll.enabled = true;
		scroll.normalizedPosition = new Vector2(1.0f, scroll.normalizedPosition.y);

		// Marks the player's current level as the one the server has acknowledged.
		PlayerManager.Instance.player.levelServerSide = PlayerManager.Instance.player.Level;
	}

	/// <summary>
	/// forgeType is 1-based, so CHANCE_INDEX = forgeType-1 picks the chance references. A random
	/// key from the forge result table decides the outcome: piece, pilot_card or artifact. Any
	/// other key grants nothing. The result is added to the player right away and recorded for
	/// display.
	/// </summary>
	private void RollPressed(int forgeType)
	{
		int CHANCE_INDEX = forgeType-1;

		int typesIndex = GameDataManager.Instance.chancesReferences[CHANCE_INDEX]["types"];
		string forgeResultKey = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.forgeResultChances[typesIndex], "forge_type");

		if(forgeResultKey == "piece")
		{
			PlayerTitanPart ptp = RandomPartCreator.GetRandomTitanPart(forgeType-1, false, false);
			bool dummy = false;
			PlayerManager.Instance.player.AddTitanPart(ptp, ref dummy);
			toAddPieces.Add(ptp);

			// Only titan parts contribute uids to the level-up command.
			ptpUids.Add(ptp.uid);
		}else if(forgeResultKey == "pilot_card"){
			int pilotsIndex = GameDataManager.Instance.chancesReferences[CHANCE_INDEX]["pilot_cards"];
			string pilotKey = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.cardChances[pilotsIndex], "forge_pilot");
			toAddPilots.Add(pilotKey);
			PlayerManager.Instance.player.AddCards(pilotKey, 1, true);
		}else if(forgeResultKey == "artifact"){
			int artifactsIndex = GameDataManager.Instance.chancesReferences[CHANCE_INDEX]["artifacts"];
			string artifactKey = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.artifactChances[artifactsIndex], "forge_artifact");
			ArtifactRarity artifactRarity = (ArtifactRarity)Enum.Parse(typeof(ArtifactRarity), artifactKey.ToUpper());
			Artifact a = new Artifact(artifactRarity);
			PlayerManager.Instance.player.AddArtifact(a, 1);
			toAddArtifacts.Add(a);
		}
	}

	/// <summary>
	/// Refreshes the top bar before the callback so it reflects the granted rewards. A null
	/// callback is allowed.
	/// </summary>
	public void ClosePressed()
	{
		MegaManager.Instance.topBar.UpdateTopBar();

		if(callback != null)
		{
			callback();
		}
	}
	
	public void CollectPressed()
	{
		// Re-running Init destroys the current cards, grants the next level's rewards and restarts
		// the animation.
		if(much > 1)
		{
			much--;
			Init(level, much, callback);
		}else{
			ClosePressed();
		}
	}
}
