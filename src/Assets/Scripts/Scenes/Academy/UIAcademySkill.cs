/*
 * Drives one skill tile in the academy. Init shows the skill as locked, upgradable or at maximum
 * level by comparing the pilot's skill level with the pilot's own level, and it fills range,
 * duration, cooldown, effect and next-level gain from the skill parameters. LevelUpPressed pays
 * the cost, upgrades the skill and plays an effect through DoLevelUpAnimation. Update keeps the
 * upgrade button enabled only while skill points are available, except while blockUpdate is set
 * during the animation. Effects made by CreateFx are parented to the skill icon and destroyed by
 * this class.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIAcademySkill : UISkill {

    public GameObject panelNormal;
    public GameObject panelMax;
    public GameObject panelMaxMax;
    public Gradient gradientLevelNormal;
    public Color[] notMaxColorsGradient;
    public Color[] maxColorsGradient;
    public Text lblLevelNormal;
    public Text lblLevelOrMax;
    public Text lblMaxMax;
    public PayResourcesButton cost;
    public AcademyController controller;
    public Text lblType;
    public Text lblRange;
    public Text lblDuration;
    public Text lblCooldown;
    public Text lblValue;
    public Text lblDescInfo;
    public GameObject lockedPanel;
    public GameObject unlockedPanel;
    public Text lblLevelUpInfo;
    public GameObject rootInfo;
    /// <summary>
    /// Effect shown for a skill the pilot has just unlocked; destroyed on the next level up.
    /// </summary>
    private GameObject _justUnlockedFx;
    /// <summary>
    /// Set while the level-up animation runs, so Update does not re-enable the button early.
    /// </summary>
    private bool blockUpdate;

	public override void Init(string pilotName, PlayerPilot pilot, string skillName, int buildingLevel, int pilotLevel, AcademyController aController)
	{
		base.Init(pilotName, pilot, skillName, buildingLevel, pilotLevel, aController);
        controller = aController;

        // Level used for all parameter lookups below; it stays 1 for a locked skill, so the tile
        // still shows level-one values.
        int textureId = 1;

        // Start from the normal colours and the "LVL" label; only the max-level branch below swaps
        // them.
        gradientLevelNormal.topColor = notMaxColorsGradient[0];
        gradientLevelNormal.bottomColor = notMaxColorsGradient[1];
        
        lblLevelOrMax.text = "LVL";

        blockUpdate = false;

        // With no pilot, the unlock level is looked up by pilotName; the next branch uses the
        // pilot's own name instead.
        if (pilot == null)
        {
            panelNormal.SetActive(false);
            panelMax.SetActive(false);
            panelMaxMax.SetActive(true);
            lockedPanel.SetActive(true);
            unlockedPanel.SetActive(false);
            cost.gameObject.SetActive(false);
            lblMaxMax.gameObject.SetActive(true);
            lblMaxMax.text = LocalizationManager.Instance.GetText("tid_skill_max_pilot_level", (GameDataManager.Instance.pilots[pilotName].GetLevelUnlock(skillName)));
        }
        else if (!pilot.skills.ContainsKey(skillName))
        {
            panelNormal.SetActive(false);
            panelMax.SetActive(false);
            panelMaxMax.SetActive(true);
            lockedPanel.SetActive(true);
            unlockedPanel.SetActive(false);
            cost.gameObject.SetActive(false);
            lblMaxMax.gameObject.SetActive(true);
            lblMaxMax.text = LocalizationManager.Instance.GetText("tid_skill_max_pilot_level", (GameDataManager.Instance.pilots[pilot.name].GetLevelUnlock(skillName)));
        }
        else if (pilot.skills[skillName] < pilot.level)
        {
            cost.button.interactable = controller.skillsPointPanel.SkillPointsAvailable();

            var justUnlockedSkills = pilot.justUnlockedSkills;
            if (justUnlockedSkills.Contains(skillName))
            {
                // Removing the name from the pilot's list makes the unlock effect show only on the
                // first Init after unlocking.
                justUnlockedSkills.Remove(skillName);

                _justUnlockedFx = CreateFx(SharedEffectsManager.Instance.justUnlockedSkillFx);
            }

            panelNormal.SetActive(true);
            cost.button.gameObject.SetActive(true);
            panelMax.SetActive(false);
            panelMaxMax.SetActive(false);
            cost.gameObject.SetActive(true);
            lblLevelNormal.text = pilot.skills[skillName].ToString();
            // GetCost returns the resource type at index 0 and the quantity at index 1 for the
            // current level.
            int currentResourceType = GameDataManager.Instance.skills[skillName].GetCost(pilot.skills[skillName])[0];
            int currentResourceQuantity = GameDataManager.Instance.skills[skillName].GetCost(pilot.skills[skillName])[1];
            textureId = pilot.skills[skillName];
            cost.SetValues(currentResourceType,currentResourceQuantity,true);
            lockedPanel.SetActive(false);
            unlockedPanel.SetActive(true);
        }
        else
        {
            panelNormal.SetActive(true);
            cost.button.gameObject.SetActive(false);
            panelMax.SetActive(true);
            panelMaxMax.SetActive(false);
            cost.gameObject.SetActive(false);
            textureId = pilot.skills[skillName];
            lockedPanel.SetActive(false);
            unlockedPanel.SetActive(true);
            gradientLevelNormal.topColor = maxColorsGradient[0];
            gradientLevelNormal.bottomColor = maxColorsGradient[1];
            lblLevelNormal.text = pilot.skills[skillName].ToString();
            lblLevelOrMax.text = "MAX";
        }

        SkillsParams parameters = GameDataManager.Instance.skills[skillName];

        lblCooldown.text = Utils.SecondsToTimer(Mathf.RoundToInt(parameters.GetCoolDown(textureId)));
        lblRange.text = string.Format("{0:0.##}", parameters.GetRange(textureId));
        lblDuration.text = Utils.SecondsToTimer(Mathf.RoundToInt(parameters.GetDuration(textureId)));
        lblType.text = !string.IsNullOrEmpty(parameters.affects) ? LocalizationManager.Instance.GetText("tid_skill_affects_" + parameters.affects + "_1") : string.Empty;
        lblValue.text = !string.IsNullOrEmpty(parameters.affects) ? LocalizationManager.Instance.GetText("tid_skill_affects_" + parameters.affects + "_2", string.Format("{0:0.##}", parameters.GetEffect(textureId))) : string.Empty;

        float before = parameters.GetEffect(textureId);
        // The next level is capped at pilotLevelMax, so at the cap the shown gain is 0; e.g.
        // effect 10 at level 3 and 12 at level 4 shows a gain of 2.
        float next = parameters.GetEffect(textureId < GameDataManager.Instance.pilotXPValues.pilotLevelMax ? textureId + 1 : textureId);
        float diff = next - before;

        lblLevelUpInfo.text = !string.IsNullOrEmpty(parameters.affects) ? LocalizationManager.Instance.GetText("tid_skill_affects_" + parameters.affects + "_3", string.Format("{0:0.##}", diff)) : string.Empty;
        lblDescInfo.text = LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_desc", skillName));
        rootInfo.gameObject.SetActive(false);
    }

    /// <summary>
    /// The button's interactable state is what gates skill points; this method only checks
    /// resources. On a shortage, the popup's retry callback runs the whole method again.
    /// </summary>
    public void LevelUpPressed()
    {
        var parameters = GameDataManager.Instance.skills[skillName];
        int currentResourceType = parameters.GetCost(pilot.skills[skillName])[0];
        int currentResourceQuantity = parameters.GetCost(pilot.skills[skillName])[1];

        int missingTitanium, missingUranium, missingCredits;

        if (!PlayerManager.Instance.player.ResourcesAvailable(currentResourceType, currentResourceQuantity, 0, out missingTitanium, out missingUranium, out missingCredits))
        {
            PopupManager.Instance.ShowPopupNoResources(missingTitanium, missingUranium, () => LevelUpPressed(), null);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }

        // Resources are paid and saved before the command is sent and the local level changes, and
        // the data is saved again afterwards.
        PlayerManager.Instance.player.RemoveResources(currentResourceType, currentResourceQuantity, 0, "skill_" + skillName, "skill", false);
        PlayerManager.Instance.player.SaveData();

        // lblLevelUpInfo still holds the gain that Init computed for the current level, so the
        // floating text shows what this upgrade adds.
        Utils.CreateFloatingText(GetComponent<RectTransform>(), cost.button.transform.position, lblLevelUpInfo.text, Color.green);

        CommandManager.Instance.SendSkillUpgradeCommand(pilot.name, skillName);

        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        
        // Read before LevelUpSkill, so +1 reports the level being reached.
        AnalyticsManager.Instance.SkillLevelUp(pilot.name, skillName, pilot.skills[skillName] + 1);
        
        pilot.LevelUpSkill(skillName);
        AcademyBuilding academy = (AcademyBuilding)(PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ACADEMY));
        academy.SkillPointUsed();
        
        controller.RefreshSkillsPanel();
        
        MegaManager.Instance.UpdateTopBar();
        
        PlayerManager.Instance.player.SaveData();

        GoalsManager.instance.RefreshGoals();

        // The just-unlocked effect is dropped once the skill has been upgraded.
        if (_justUnlockedFx != null)
        {
            Destroy(_justUnlockedFx);
        }

        _justUnlockedFx = null;

        StartCoroutine(DoLevelUpAnimation());
    }

    /// <summary>
    /// Disables the button and blocks Update for the 1.5 second effect, then restores the button
    /// from the current skill point count.
    /// </summary>
    private IEnumerator DoLevelUpAnimation()
    {
        cost.button.interactable = false;

        blockUpdate = true;

        var fx = CreateFx(SharedEffectsManager.Instance.skillLevelUpFx);

        yield return new WaitForSeconds(1.5f);

        Destroy(fx);

        cost.button.interactable = controller.skillsPointPanel.SkillPointsAvailable();

        blockUpdate = false;
    }

    private GameObject CreateFx(GameObject prefab)
    {
        var fx = ObjectsInstantiator.LoadObject(prefab);
        var fxTransform = fx.transform;
        // Parented to the icon without keeping world position, then centred and unscaled so the
        // effect sits on the icon.
        fxTransform.SetParent(img.transform, false);
        fxTransform.localPosition = Vector3.zero;
        fxTransform.localScale = Vector3.one;

        return fx;
    }

    /// <summary>
    /// Polls skill point availability every frame, skipping tiles that were never given a
    /// controller or are animating.
    /// </summary>
    private void Update()
    {
        if (controller == null)
        {
            return;
        }

        if (blockUpdate)
        {
            return;
        }

        cost.button.interactable = controller.skillsPointPanel.SkillPointsAvailable();
    }
}
