/*
 * A click does one of four things, and the first enabled flag wins: set quality level
 * detailLevelID, reset the optimization manager, toggle automated quality settings and re-run
 * Init, or else add addFps to the minimum FPS.
 */
using UnityEngine;

public class UIMinimumFPSRate : MonoBehaviour {

    public float addFps;
    public bool turnOnOffAQS;
    public bool resetAQS;
    public bool detailLevel;
    public int detailLevelID = 5;

    public void OnClick() {
        if (detailLevel) {
            QualitySettings.SetQualityLevel(detailLevelID, true);
            return;
        }
        if (resetAQS) {
            OptimizationManager.instance.reset();
            return;
        }
        if (turnOnOffAQS) {
            GlobalVariables.TURN_ON_AUTOMATED_QUALITY_SETTINGS = !GlobalVariables.TURN_ON_AUTOMATED_QUALITY_SETTINGS;
            OptimizationManager.instance.Init();
            return;
        }
        OptimizationManager.MINIMUM_FPS += addFps;
    }
}
