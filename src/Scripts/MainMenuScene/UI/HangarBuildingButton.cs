/*
 * Hangar button whose badge counts the player's modified collections; touching it opens the
 * building.
 */
using UnityEngine;

public class HangarBuildingButton : BuildingBadgeButton
{
    public override void Init() {
        base.Init();
        BadgeNumber = PlayerManager.Instance.player.modifiedCollections.Count;
    }

    protected override void OnBuildingTouch() {
        OpenBuilding();
    }
}
