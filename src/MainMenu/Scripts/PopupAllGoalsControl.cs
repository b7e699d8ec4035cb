/*
 * Shows the unfinished goals of one category as rows with claim buttons, plus a badge per category
 * counting goals ready to claim. Init rebuilds every row from game data. Claiming a goal and
 * switching category both call Init again, which also refreshes the badges.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupAllGoalsControl : MonoBehaviour
{
	public GoalCategory category;
	public Transform goalsRoot;
	public GameObject goalPrefab; // its Texts: goal, progress; its Button: claim
	public Text[] categoryNotifications; // one a GoalCategory
	private List<GameObject> _rows = new List<GameObject>();

	public void Init()
	{
		// Old rows are destroyed first so a rebuild doesn't stack duplicates.
		foreach (GameObject row in _rows)
		{
			Destroy(row);
		}
		_rows.Clear();
		// Rows follow each goal's order value, and finished goals get no row.
		List<Goal> goals = new List<Goal>(GameDataManager.Instance.goals[category].Values);
		goals.Sort((a, b) => a.order.CompareTo(b.order));
		foreach (Goal g in goals)
		{
			if (g.finished)
			{
				continue;
			}
			GameObject row = ObjectsInstantiator.LoadObject(goalPrefab);
			row.transform.SetParent(goalsRoot, false);
			row.SetActive(true);
			Text[] texts = row.GetComponentsInChildren<Text>(true);
			texts[0].text = LocalizationManager.Instance.GetText("tid_goal_" + g.typeGoal);
			texts[1].text = g.GetProgressText();
			Button claim = row.GetComponentInChildren<Button>(true);
			claim.interactable = g.readyToClaim();
			// Each listener keeps its own goal copy, so a button claims the goal of its own row.
			Goal goal = g;
			claim.onClick.AddListener(() => Claim(goal));
			_rows.Add(row);
		}
		UpdateNotifications();
	}

	void Claim(Goal g)
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		g.Claim();
		CommandManager.Instance.SendGoalClaim(g.category.ToString().ToLower(), g.id);
		Init();
	}

	public void CategoryPressed(int aCategory)
	{
		category = (GoalCategory)aCategory;
		Init();
	}

	public void UpdateNotifications()
	{
		// Badge i stands for GoalCategory i and hides when its count is 0.
		for (int i = 0; i < categoryNotifications.Length; i++)
		{
			int n = GoalsManager.instance.GetNumberOfReadyToClaimGoals(new GoalCategory[] { (GoalCategory)i });
			categoryNotifications[i].text = n.ToString();
			categoryNotifications[i].gameObject.SetActive(n > 0);
		}
	}

	public void ClosePressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		gameObject.SetActive(false);
	}
}
