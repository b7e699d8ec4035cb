/*
 * Rebuilds the rank divider bar for a titan. It clears the existing children, then places one
 * divider for each rank in the titan's rank range, positioned along the bar by that rank's XP
 * threshold within the range.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class RankDivider : MonoBehaviour {

	public GameObject dividerPrefab;

	void OnDestroy()
	{
		dividerPrefab = null;
	}

	public void Init(Titan titan)
	{
		foreach (Transform child in transform) { 
			Destroy(child.gameObject);
		}

		//Miro los valores del json
		float width = GetComponent<RectTransform>().sizeDelta.x;
		float halfWidth = width / 2;
		int minRank, maxRank;
		float minXp,maxXp;
		// Dividers are kept 10% of the width inside each edge.
		float padding = width * 0.1f;

		Utils.GetRankXP(titan.rank, out minRank, out maxRank, out minXp, out maxXp);

		JSONClass objFuse = GameDataManager.Instance.objFuse["const"].AsObject;
		float xpMin = objFuse["xp_min"].AsFloat;
		float xpMax = objFuse["xp_max"].AsFloat;
		float xpLast = objFuse["xp_last"].AsFloat;
		int LevelMax = objFuse["level_max"].AsInt;

		for (int i = minRank; i <= maxRank; i++)
		{
			GameObject go = ObjectsInstantiator.LoadObject(dividerPrefab);
			go.transform.SetParent(transform);
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;
			
			//Para el siguiente nivel
			uint xp = (uint)(i == 1 ? 0 : Mathf.FloorToInt(Utils.GetValue(i-1,LevelMax, (float)xpMin, (float)xpMax, xpLast)));
			// With a width of 200 the range is -80 to 80, so an xp halfway between minXp and maxXp
			// lands at 0.
			float p = Mathf.Lerp(-halfWidth + padding, halfWidth - padding, Mathf.InverseLerp(minXp, maxXp, xp));
			go.GetComponent<RectTransform>().anchoredPosition = new Vector3(p,0,0);
			go.GetComponent<RankDividerElement>().Init(i);
			
		}
	}
}
