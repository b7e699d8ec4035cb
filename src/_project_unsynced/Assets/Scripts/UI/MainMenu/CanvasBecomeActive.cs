/*
 * When this object is enabled, it notifies the current caller panel that a popup opened, but only
 * if MegaManager, MainMenuController and a caller panel all exist.
 */
using UnityEngine;

public class CanvasBecomeActive : MonoBehaviour
{
    void OnEnable()
    {
        if (MegaManager.Instance != null && MainMenuController.Instance != null && MegaManager.Instance.callerPanel != null)
            MegaManager.Instance.callerPanel.PopupOpened();
    }
}
