/*
 * Fills a fixed array of skill slots, in order, from the pilot's skill list for a level, then
 * hides the unused slots. The owned pilot is passed when the player has one, otherwise null, which
 * makes each slot show its lock. The list must not be longer than the array.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISkillsPanel : MonoBehaviour {
	public UISkill[] skills;

    private void OnDestroy()
    {
		CleanUpUtils.CleanUp(ref skills);
    }

	public void Init(string pilot, int level, AcademyController aController)
	{
		List<string> activeSkills = GameDataManager.Instance.GetSkillsForPilot(pilot, level);
		int i = 0;
		foreach (string s in activeSkills)
		{
			skills[i].gameObject.SetActive(true);
			skills[i].Init(pilot, PlayerManager.Instance.player.pilots.ContainsKey(pilot)?PlayerManager.Instance.player.pilots[pilot]:null, s, 0, 0, aController);
			i++;
		}
		for (; i < skills.Length; i++)
		{
			skills[i].gameObject.SetActive(false);
		}
	}

	public void Disable()
	{
		foreach (UISkill s in skills)
		{
			s.Disable();
		}
	}

	public void Enable()
	{
		foreach (UISkill s in skills)
		{
			s.Enable();
		}
	}
}
