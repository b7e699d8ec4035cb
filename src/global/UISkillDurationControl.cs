/*
 * Shows a skill's remaining duration as a whole number and destroys itself once the skill is null
 * or its duration reaches zero. Outside the titans skill panel it also follows target on screen
 * and is destroyed as soon as target is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkillDurationControl : MonoBehaviour {

    public bool titansSkillPanel;
    public Transform target;
    public float addYFactor = -20;
    public Skill skill;

    RectTransform _myTransform;
    Text _myText;

    void Awake()    {
        _myTransform = GetComponent<RectTransform>();
        _myText = GetComponent<Text>();
    }

    void LateUpdate()    {
        if (!titansSkillPanel && target == null)        {
            Destroy(gameObject);
            return;
        }

        if (!titansSkillPanel)        {
            updatePosition();
        }

        if (skill == null || skill.countDuration <= 0)        {
            Destroy(gameObject);
            return;
        }
        // RoundToInt rounds halves to even, so 2.5 shows as 2 and 3.5 shows as 4.
        _myText.text = Mathf.RoundToInt(skill.countDuration).ToString();
    }

    public void updatePosition()
    {
        // The offset is screen height divided by addYFactor; the default of -20 gives a negative
        // offset of one twentieth of the screen height.
        if (!titansSkillPanel)
            _myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position, Screen.height / addYFactor);
    }
}
