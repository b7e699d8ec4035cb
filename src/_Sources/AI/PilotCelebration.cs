/*
 * Pilot version of the celebration: fills the pilot card and reuses Show, titled by the
 * celebration type in lower case.
 */
using System;
using UnityEngine;

public class PilotCelebration : Celebration
{
    public FullPilotCard pilotCard;

    public void Init(PilotCelebrationData aCelebration, GameObject card, Action aCloseCallback = null)
    {
        pilotCard.Init(aCelebration.pilot);
        PlayerPilot p = PlayerManager.Instance.player.pilots[aCelebration.pilot];
        // UPGRADE lists old > new for damage, armor and speed, such as "10 > 12". Other types show
        // the pilot's localised name.
        lblInfo.text = aCelebration.celebrationType != PilotCelebrationType.UPGRADE ? LocalizationManager.Instance.GetText("tid_pilot_" + aCelebration.pilot + "_name")
            : string.Format("{0} > {1}\n{2} > {3}\n{4} > {5}", aCelebration.oldDamage, p.GetDamageStat(), aCelebration.oldArmor, p.GetArmorStat(), aCelebration.oldSpeed, p.GetSpeedStat());
        Show(pilotCard.gameObject, card, "tid_celebration_pilot_" + aCelebration.celebrationType.ToString().ToLower(), aCloseCallback);
    }
}
