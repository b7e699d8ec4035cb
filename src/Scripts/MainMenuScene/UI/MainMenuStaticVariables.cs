/*
 * Static flags for main menu popups and checkpoint loading, plus an inMainMenu switch that shows
 * the chat on entering the main menu and hides it on leaving.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuStaticVariables
{
    public static bool SHOW_SUPPORT_UNLOCKED_POPUP = false;
    public static bool SHOW_FACTIONS_UNLOCKED_POPUP = false;
    public static bool SHOW_DEFENSE_UNLOCKED_POPUP = false;

    private static bool _inMainMenu = false;
    public static bool DONT_LOAD_CHECKPOINT = false;

    public static bool inMainMenu {
        get { return _inMainMenu; }
        set {
            // Assigning the current value returns early, so Show or Hide runs only when the value
            // really changes.
            if (_inMainMenu == value) return;
            _inMainMenu = value;
            if (_inMainMenu) ChatManager.Instance.Show();
            else ChatManager.Instance.Hide();
        }
    }
}
