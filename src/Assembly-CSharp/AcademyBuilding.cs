/*
 * Tracks an academy's pilot card counts and a skill point pool that refills over time, and
 * serializes both to JSON. The constructor only keeps the raw "pilot_cards" object. CheckCards
 * must run before GetPilotsCards, AddCards or CreateJSONData, because it builds pilotsCards by
 * replaying each saved count through AddCards. The pool lives entirely in startTs: points are
 * floor((now - startTs) / time2point), capped at maxPoints, and 0 means full.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class AcademyBuilding : PlayerBuilding
{
	public int startTs;

	public ObmelorDictionary<string, int> pilotsCards;

	public JSONClass objCards;

	public AcademyBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj) : base(aBuildingType, aCurrentLevel)
	{
		this.startTs = obj["start"].AsInt;
		this.objCards = obj["pilot_cards"].AsObject;
	}

	public override JSONClass CreateJSONData()
	{
		JSONClass jsonclass = base.CreateJSONData();
		jsonclass["start"] = new JSONData(this.startTs);
		JSONClass jsonclass2 = new JSONClass();
		// Writes pilotsCards rather than objCards, so cards added since loading are saved.
		foreach (KeyValuePair<string, int> keyValuePair in this.pilotsCards)
		{
			jsonclass2[keyValuePair.Key] = new JSONData(keyValuePair.Value);
		}
		jsonclass["pilot_cards"] = jsonclass2;
		return jsonclass;
	}

	public void CheckCards()
	{
		this.pilotsCards = new ObmelorDictionary<string, int>();
		foreach (KeyValuePair<string, JSONNode> keyValuePair in this.objCards.AsObject)
		{
			// Passing true suppresses analytics, but a saved count at or above the unlock
			// threshold still unlocks the pilot.
			this.AddCards(keyValuePair.Key, keyValuePair.Value.AsInt, true);
		}
	}

	public void UpgradeFinished()
	{
		PlayerManager.Instance.player.SaveData();
	}

	public void SkillPointUsed()
	{
		SkillPointsData skillPointsData = GameDataManager.Instance.skillPointsData;
		int timestamp = Utils.GetTimestamp();
		// With maxPoints 5, time2point 600 and now 10000, startTs becomes 7600, leaving
		// floor(2400/600) = 4 points.
		if (this.startTs == 0)
		{
			this.startTs = timestamp - (skillPointsData.maxPoints - 1) * skillPointsData.time2point;
		}
		else
		{
			int num = Mathf.FloorToInt((float)(timestamp - this.startTs) / (float)skillPointsData.time2point);
			num = Mathf.Min(num, skillPointsData.maxPoints);
			// Below the cap, moving startTs forward one interval removes a point and keeps partial
			// progress. At the cap, time beyond full is dropped by re-anchoring.
			if (num < skillPointsData.maxPoints)
			{
				this.startTs += skillPointsData.time2point;
			}
			else
			{
				this.startTs = timestamp - (skillPointsData.maxPoints - 1) * skillPointsData.time2point;
			}
		}
	}

	public void RefillSkillPoints()
	{
		this.startTs = 0;
	}

	public int GetPilotsCards(string pilot)
	{
		return (!this.pilotsCards.ContainsKey(pilot)) ? 0 : this.pilotsCards[pilot];
	}

	public int GetPilotMedals(string pilot)
	{
		if (PlayerManager.Instance.player.pilots.ContainsKey(pilot))
		{
			return PlayerManager.Instance.player.pilots[pilot].medals;
		}
		return 0;
	}

	public PilotCelebrationData AddCards(string pilot, int cards, bool fromUserData)
	{
		if (!this.pilotsCards.ContainsKey(pilot))
		{
			this.pilotsCards.Add(pilot, 0);
		}
		// Capped at maxMedals: with a cap of 20, holding 18 and adding 5 stores 20.
		this.pilotsCards[pilot] = Mathf.Min(this.pilotsCards[pilot] + cards, GameDataManager.Instance.maxMedals);
		PilotData aPilot = GameDataManager.Instance.pilots[pilot];
		// With a threshold of 10, holding 8 and adding 3 gives 11, so the pilot is added and NEW
		// is returned.
		if (!PlayerManager.Instance.player.pilots.ContainsKey(pilot) && this.pilotsCards[pilot] >= GameDataManager.Instance.GetCardsToUnlock(pilot))
		{
			PlayerManager.Instance.player.AddPilot(aPilot);
			PlayerManager.Instance.player.goals.CheckPilotsAchievement();
			PlayerManager.Instance.player.pilots[pilot].medals = this.pilotsCards[pilot];
			return new PilotCelebrationData(PilotCelebrationType.NEW, pilot);
		}
		if (PlayerManager.Instance.player.pilots.ContainsKey(pilot))
		{
			PlayerPilot playerPilot = PlayerManager.Instance.player.pilots[pilot];
			PilotCelebrationData pilotCelebrationData = new PilotCelebrationData(PilotCelebrationType.UPGRADE, pilot);
			// Stats are captured before medals change, so the celebration can show the old values.
			pilotCelebrationData.SetStats(playerPilot.GetDamageStat(null), playerPilot.GetArmorStat(null), playerPilot.GetSpeedStat(null), playerPilot.GetResistance(null));
			int medals = PlayerManager.Instance.player.pilots[pilot].medals;
			PlayerManager.Instance.player.pilots[pilot].medals = this.pilotsCards[pilot];
			if (!fromUserData)
			{
				AnalyticsManager.Instance.PilotMedalUp(playerPilot.name, PlayerManager.Instance.player.pilots[pilot].medals);
			}
			// A count already at the cap leaves medals unchanged and yields NONE.
			if (medals < PlayerManager.Instance.player.pilots[pilot].medals)
			{
				return pilotCelebrationData;
			}
		}
		return new PilotCelebrationData(PilotCelebrationType.NONE, pilot);
	}
}
