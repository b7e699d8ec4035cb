
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contract every menu panel implements: 3D load and unload, init, the upgrade steps, popup hooks,
/// and exit and home handling.
/// </summary>
public abstract class MenuPanelController : MonoBehaviour
{
    // Controls if the panel has to show the upgrade canvas
    // is set false for  bundle shop since it is not a building
    // the upgrade button is overridden for it
    public bool showUpgradePopup = true;

    public bool initialized;

    public abstract void Init3D();
    public abstract void Unload3D();

    public abstract void Init();
    public abstract void UpgradeStarted();
    public abstract void UpgradePreFinished();
    public abstract void UpgradeFinished();
    public abstract bool HomePressed();

    public abstract void PopupOpened();
    public abstract void PopupClosed();

    public abstract void OnExit();

    public abstract bool CanUpgrade();

    public abstract InfoPanelType GetInfoPanelType();

    /// <summary>
    /// Subclasses put their cleanup in OnDestroyInternal, which this OnDestroy calls.
    /// </summary>
    void OnDestroy()
    {
        OnDestroyInternal();
    }

    protected abstract void OnDestroyInternal();
}
