/*
 * Forge building badge showing the total of the forge's free claims, or zero during a battle
 * tutorial, plus one when the current free box's wait ends.
 */
using UnityEngine;

public class ForgeBuildingButton : BuildingBadgeButton
{
    private int _endTs;
    
    private void Update()
    {
        if (_endTs > 0 && _endTs <= Utils.GetTimestamp())
        {
            // Setting -1 makes the increment happen only once.
            _endTs = -1;
            BadgeNumber++;
        }
    }

    public override void Init()
    {
        base.Init();
        var forge = PlayerManager.Instance.player.forge;
        var cost = GameDataManager.Instance.forgeBoxes[PlayerManager.Instance.player.GetCurrentFree()].forgeCost;
        var ts = PlayerManager.Instance.player.objTimestamps["forge_" + 1].AsInt;
        _endTs = ts + cost.waitTime;
        int free = 0;
        if (TutorialManager.instance.activeBattleTutorial == 0) {
            foreach (int freeForge in forge.free.Values)	{
                free += freeForge;
            }
        }
        BadgeNumber = free;
    }
}
