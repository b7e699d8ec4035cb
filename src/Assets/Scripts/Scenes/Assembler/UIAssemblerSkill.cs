/*
 * Shows a skill's icon, chosen by the skill's type, plus an optional lock overlay when there is no
 * pilot or the pilot lacks the skill.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAssemblerSkill : MonoBehaviour
{
    public Image img;
    public GameObject locked;
	public string skillName;

    void OnDestroy()
    {
        locked = null;
        CleanUpUtils.CleanUp(ref img);
    }

    public virtual void Init(string playerName, PlayerPilot pilot,string aSkillName)
    {
		skillName = aSkillName;
        img.sprite = SharedImagesManagerEx.Instance.GetSkillIcon(GameDataManager.Instance.skills[aSkillName].type);

        if (locked != null)
        {
            locked.SetActive(pilot == null || !pilot.skills.ContainsKey(skillName));
        }
    }
}
