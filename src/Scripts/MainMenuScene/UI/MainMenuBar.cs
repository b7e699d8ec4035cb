/*
 * A main menu status bar. For the forge type it counts down the current forge box's wait time, and
 * once the time is up it shows a green bar and a ready label. Update recomputes the remaining time
 * every frame but rewrites the timer text and the progress bar at most once per second. During the
 * countdown it alternates between the timer and the action label. Both buttons share a static
 * two-second debounce and open the forge.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBar : MonoBehaviour
{
    /// <summary>
    /// Static, so one accepted press on any bar blocks presses on every bar for the debounce
    /// window.
    /// </summary>
    public static int lastPressed = 0;
    public Slider bar;
    public Slider greenBar;
    public Text lblTimer;
    public Text lblAction;
    public float TimeAlternate = 2;
    public MainMenuBarType barType;
    private ForgeBuilding _forge;

    /// <summary>
    /// The whole second of play time when the timer text was last written.
    /// </summary>
    private int _forgeTextLastUpdateTime;

    private const string TidBarForging = "tid_bar_forging";
    private const string TidBarReady = "tid_bar_ready";

    private void OnDestroy() {
        bar = null;
        greenBar = null;
        lblTimer = null;
        lblAction = null;
        _forge = null;
    }

    public void Init() {
        if (barType == MainMenuBarType.FORGE) _forge = PlayerManager.Instance.player.forge;
    }

    void Update() {
        int remainingTime = 0;

        if (barType == MainMenuBarType.FORGE) {
            ForgeCost fc = GameDataManager.Instance.forgeBoxes[PlayerManager.Instance.player.GetCurrentFree()].forgeCost;
            int startTimestamp = PlayerManager.Instance.player.objTimestamps["forge_1"].AsInt;
            // Remaining time is the start timestamp plus the wait time minus the current
            // timestamp. Zero or less means ready.
            remainingTime = startTimestamp + fc.waitTime - Utils.GetTimestamp();
            int now = (int)Time.time;
            // Truncating Time.time to whole seconds limits text and bar updates to one per second
            // of play time.
            if (remainingTime > 0 && now > _forgeTextLastUpdateTime) {
                _forgeTextLastUpdateTime = now;
                lblTimer.text = Utils.SecondsToTimer(remainingTime);
                // The bar never shows less than 0.15, so some fill stays visible.
                bar.value = Mathf.Max(0.15f, Utils.GetProgressBarValue(startTimestamp, fc.waitTime));
            }
            lblAction.text = LocalizationManager.Instance.GetText(remainingTime > 0 ? TidBarForging : TidBarReady);
        }

        // For bar types other than forge, remainingTime stays 0, so only the green bar and the
        // action label show.
        greenBar.gameObject.SafeSetActive(remainingTime <= 0);
        bar.gameObject.SafeSetActive(remainingTime > 0);
        // The timer and the label swap every TimeAlternate seconds. With TimeAlternate 2, 10 s
        // left gives round(5) = 5, which is odd, so the label shows. At 8 s, round(4) = 4 is even,
        // so the timer shows.
        lblTimer.gameObject.SafeSetActive(remainingTime > 0 && Mathf.RoundToInt(remainingTime / TimeAlternate) % 2 == 0);
        lblAction.gameObject.SafeSetActive(remainingTime <= 0 || Mathf.RoundToInt(remainingTime / TimeAlternate) % 2 == 1);
    }

    public void SpeedupPressed() {
        int now = Utils.GetTimestamp();
        // Drops presses that come within 2 of the last accepted timestamp in either direction.
        if (Mathf.Abs(now - lastPressed) < 2) return;
        lastPressed = now;

        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        if (barType == MainMenuBarType.FORGE) {
            MainMenuController.Instance.OpenForge();
        }
    }

    public void SpeedupPopupClosed(bool b) { }

    public void ClaimPressed() {
        int now = Utils.GetTimestamp();
        if (Mathf.Abs(now - lastPressed) < 2) return;
        lastPressed = now;

        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        if (barType == MainMenuBarType.FORGE) {
            MainMenuController.Instance.OpenForge();
        }
    }
}
