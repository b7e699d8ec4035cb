/*
 * Reads the shared alliance state and the wars config, works out the running war's step, and shows
 * either the map or the no-war notice. The built war stays stored for the rewards popup.
 */
using SimpleJSON;
using UnityEngine;

// The alliance screen's wars tab: the wars map while a war runs ("war": { "war": id, "day": day } in the alliance state), a notice otherwise.
public class AllianceWarsPanel : MonoBehaviour
{
	public AllianceWarMapManager map;
	public GameObject noWar;

	[HideInInspector]
	public MyAlliancePanel controller;

	AllianceWar _war;

	public void Init(AlliancePlayer player, MyAlliancePanel aController)
	{
		controller = aController;
		JSONClass info = MegaManagerAlliance.Instance.controller.allianceInfoShared;
		AllianceData data = GameDataManager.Instance.allianceData;
		_war = new AllianceWar();
		_war.war = info["war"]["war"].AsInt;
		_war.day = info["war"]["day"].AsInt;
		AllianceWarsSteps s;
		// The day is checked against the running totals of the step lengths. With steps 3, 4 and
		// 2, day 5 gives step 2 and day 9 gives 0. If wars are off or the war id is unknown, the
		// step stays 0 and the notice shows.
		if (data.warsEnabled && data.warsSteps.TryGetValue(_war.war, out s))
			_war.step = _war.day < s.step01 ? 1 : _war.day < s.step01 + s.step02 ? 2 : _war.day < s.step01 + s.step02 + s.step03 ? 3 : 0;
		noWar.SetActive(_war.step == 0);
		map.gameObject.SetActive(_war.step != 0);
		if (_war.step != 0)
			map.Init(this, _war, info["alliance"]["war_map"].AsArray, player);
	}

	public void RewardsPressed()
	{
		PopupManager.Instance.ShowPopupAllianceWarsRewards(_war.war, MegaManagerAlliance.Instance.controller.allianceInfoShared["alliance"]["level"].AsInt);
	}

	public void TipsPressed()
	{
		PopupManager.Instance.ShowPopupAllianceWarsTips();
	}
}
