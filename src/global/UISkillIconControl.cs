/*
 * Skill icon with two modes chosen by defensesIcon. In defenses mode it follows target on screen
 * and pops twice, going to 1.25 scale and back in 0.15 s iTween steps chained through
 * finishScaleUp and finishScaleDown, then destroys itself. It is also destroyed in that mode once
 * target is gone. Otherwise it watches skill, and when the titan pilot is gone or the duration has
 * run out, it removes the skill from the titan's panel and destroys its parent. In either mode the
 * parent is destroyed when the linked titan's battle component is invisible and not the attacker.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkillIconControl : MonoBehaviour {
    public Transform target;
    public Image mySkillImage;
    public bool defensesIcon;
    public Skill skill;
    public UISkillDurationControl mySkillDurationControl;
    public TitansPilotComponent titanPilotComponent;

    RectTransform _myTransform;
    int _countPoping = 0;

    void Awake()    {
        _myTransform = GetComponent<RectTransform>();
    }

    void Start()    {
        if (defensesIcon) {
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * 1.25f, "time", 0.15f, "oncomplete", "finishScaleUp"));
        }
    }

    void finishScaleUp() {
        if (defensesIcon) {
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.15f, "oncomplete", "finishScaleDown"));
        }
    }

    void finishScaleDown() {
        if (defensesIcon) {
            // Counts finished pops; the second scale-down destroys the icon, so the sequence is
            // up, down, up, down.
            ++_countPoping;
            if (_countPoping >= 2) {
                Destroy(gameObject);
                return;
            }
        }
        if (defensesIcon)         {
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * 1.25f, "time", 0.15f, "oncomplete", "finishScaleUp"));
        }
    }

    public void updatePosition() {
        if (defensesIcon) {
            // defensesIcon is always true inside this branch, so the offset is always one
            // twentieth of the screen height.
            _myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position, defensesIcon ? Screen.height / 20f : Screen.height / 6f);
        }
    }

    void LateUpdate() {
        if (defensesIcon && target == null) {
            Destroy(gameObject);
            return;
        }
        if (!defensesIcon){
            if (skill.myTitanPilotComponent == null || skill.countDuration <= 0)             {
                titanPilotComponent.panelSkillsOverTitanControl.removeSkill(skill);
                // Destroys the parent object, which takes this icon with it.
                Destroy(transform.parent.gameObject);
                return;
            }
        }

        // Every link in the chain is null-checked, so icons without a titan pilot skip this test.
        if (titanPilotComponent != null && titanPilotComponent.myBattleComponent != null && !titanPilotComponent.myBattleComponent.attacker && titanPilotComponent.myBattleComponent.Invisible)
        {
            Destroy(transform.parent.gameObject);
        }

        if (defensesIcon){
            updatePosition();
        }
    }
}
