/*
 * Displays one skill. Init sets the title and description, when those labels exist, from keys
 * built from the skill name, and takes the icon from the skill's type. It shows the lock when
 * there is no pilot or the pilot lacks the skill. Disable and Enable swap the icon material, and
 * null restores Unity's default UI material.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkill : MonoBehaviour {
	public Image img;
	public Text lblTitle;
	public Text lblDesc;
	public Image locked;
	public PlayerPilot pilot;
	public string skillName;

    private void OnDestroy()
    {
		pilot = null;
		lblTitle = null;
		lblDesc = null;

		CleanUpUtils.CleanUp(ref locked);
		CleanUpUtils.CleanUp(ref img);
    }

	public virtual void Init(string playerName, PlayerPilot aPilot, string aSkillName, int buildingLevel, int pilotLevel, AcademyController aController)
	{
		pilot = aPilot;
		skillName = aSkillName;
		if (lblTitle != null)
		{
			lblTitle.text = LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_name", skillName));
		}
		if (lblDesc != null)
		{
			lblDesc.text = LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_desc", skillName));
		}
		img.sprite = SharedImagesManagerEx.Instance.GetSkillIcon(GameDataManager.Instance.skills[aSkillName].type);
		if (locked != null)
		{
			locked.gameObject.SetActive(pilot == null || !pilot.skills.ContainsKey(skillName));
		}
	}

	public void Disable()
	{
		img.material = SharedImagesManagerEx.Instance.disabledUI;
	}

	public void Enable()
	{
		img.material = null;
	}
}
