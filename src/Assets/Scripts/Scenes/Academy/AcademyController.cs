/*
 * Academy screen controller. The first Init builds one card per pilot in the game data. Every Init
 * refreshes the cards with ownership and medals and chooses the pilot for the skills panel. It
 * also registers itself with the tutorial manager and starts the academy context tutorial unless
 * the player has already seen it. Leaving through Home or OnExit clears initialized, and most
 * other panel hooks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AcademyController : MenuPanelController, IPilotsPanelReceiver
{
    public SkillPointsPanel skillsPointPanel;
    public UISkillsPanel skillsPanel;
    public UINewAcademyPilot pilotPrefab;
    public Transform pilotsRoot;
    public GameObject minitut;
    public Text lblMinitut;

    private List<UINewAcademyPilot> _pilots = new List<UINewAcademyPilot>();
    private string _pilot;

    public override void Init()
    {
        TutorialManager.instance.academyControl = this;
        var pilots = PlayerManager.Instance.player.pilots;
        // The cards are created only once and reused by later Init calls.
        if (_pilots.Count == 0)
        {
            foreach (string name in GameDataManager.Instance.pilots.Keys)
            {
                UINewAcademyPilot ui = ObjectsInstantiator.LoadObject(pilotPrefab);
                ui.transform.SetParent(pilotsRoot, false);
                ui.gameObject.SetActive(true);
                ui.pilot = name;
                _pilots.Add(ui);
            }
        }
        _pilot = GlobalVariables.Map.OPEN_ACADEMY_WITH_PILOT;
        foreach (UINewAcademyPilot ui in _pilots)
        {
            bool owned = pilots.ContainsKey(ui.pilot);
            ui.Init(ui.pilot, owned, owned ? pilots[ui.pilot].medals : 0, this);
            // If the requested pilot is not owned, the first owned card takes its place, and later
            // cards keep it because it is now owned. Example: request x (not owned) with owned b
            // then c gives b.
            if (owned && !pilots.ContainsKey(_pilot ?? string.Empty))
            {
                _pilot = ui.pilot;
            }
        }
        RefreshSkillsPanel();
        if (!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.ACADEMY.ToString().ToLower()))
        {
            TutorialManager.instance.StartContextTutorial(ContextTutorials.ACADEMY);
        }
    }

    public void SelectPilot(UINewAcademyPilot pilot)
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        _pilot = pilot.pilot;
        RefreshSkillsPanel();
    }

    public void RefreshSkillsPanel()
    {
        // If no owned pilot is chosen, the skills panel keeps whatever it showed before.
        if (PlayerManager.Instance.player.pilots.ContainsKey(_pilot ?? string.Empty))
        {
            skillsPanel.Init(_pilot, GameDataManager.Instance.pilotXPValues.pilotLevelMax, this);
        }
    }

    public void SetMinitut(bool show, string text)
    {
        minitut.SetActive(show);
        // The text is a localization key.
        lblMinitut.text = LocalizationManager.Instance.GetText(text);
    }

    public override bool HomePressed()
    {
        MainMenuController.Instance.ReturnToMainMenu(GetComponent<RectTransform>());
        initialized = false;
        return true;
    }

    public override void UpgradeFinished()
    {
        MegaManager.Instance.UpdateTopBar();
    }

    public override void OnExit()
    {
        initialized = false;
    }

    public override bool CanUpgrade()
    {
        return true;
    }

    public override InfoPanelType GetInfoPanelType()
    {
        return InfoPanelType.MAIN_MENU;
    }

    public override void Init3D() {}
    public override void Unload3D() {}
    public override void UpgradeStarted() {}
    public override void UpgradePreFinished() {}
    public override void PopupOpened() {}
    public override void PopupClosed() {}
    protected override void OnDestroyInternal() {}
}
