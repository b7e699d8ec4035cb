/*
 * Lists the rewards for reaching a points threshold in a fixed order: forge packages, then
 * credits, uranium and titanium. The total is capped at MaxElementsShown. CanShowElement shows or
 * hides each group and counts against the shared _shownElements. Every group shown is moved to the
 * end of its parent, so the display order follows this order.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PVEEventRewardSlot : MonoBehaviour 
{
	const string kPointsFormat = "tid_pveevent_earnpointstoget";
	const string kColorStart = "<color=#F0BF43FF>";
	const string kColorEnd = "</color>";

	public Text PointsTxt;

	[Header("Forges")]
	public MapForgeReward ForgeGrp;

	[Header("Credits")]
	public GameObject CreditsGrp;
	public Text CreditsTxt;

	[Header("Titanium")]
	public GameObject TitaniumGrp;
	public Text TitaniumTxt;

	[Header("Uranium")]
	public GameObject UraniumGrp;
	public Text UraniumTxt;

	/// <summary>
	/// Reset on every Init; both the forge loop and each CanShowElement call read it against
	/// MaxElementsShown.
	/// </summary>
	int _shownElements;
	public int MaxElementsShown = 4;

	#region Public methods
	public void Init(int points, JSONClass rewardsJson)
	{
		_shownElements = 0;
		PointsTxt.text = string.Format(LocalizationManager.Instance.GetText(kPointsFormat), kColorStart + points.ToString("n0") + kColorEnd);

		JSONClass elementJson = null;

		// Each forge_packages key is parsed as an int and passed, with its int value, to
		// MapForgeReward.Init.
		if(CanShowElement(rewardsJson, "forge_packages", ref elementJson, ForgeGrp.gameObject))
		{
			bool simpleMapForge = true;
			foreach(var item in elementJson)
			{
				if(_shownElements >= MaxElementsShown) 
				{
					break;
				}
				++_shownElements;
				
				// The first package reuses ForgeGrp and later ones clone it. For example, with the
				// cap of 4 and 5 packages, 4 forges are shown and credits, uranium and titanium
				// are all hidden.
				MapForgeReward mapForge = simpleMapForge ? ForgeGrp : Duplicate<MapForgeReward>(ForgeGrp.transform);
				simpleMapForge = false;
				
				mapForge.Init(int.Parse(item.Key), item.Value.AsInt, true);
				mapForge.transform.SetAsLastSibling();
			}
		}

		// For plain values the amount is read straight from rewardsJson, so the elementJson that
		// CanShowElement fills is not used here.
		if(CanShowElement(rewardsJson, "c", ref elementJson, CreditsGrp))
		{
			++_shownElements;
			CreditsTxt.text = rewardsJson["c"].AsInt.ToString("n0");
			CreditsGrp.transform.SetAsLastSibling();
		}

		if(CanShowElement(rewardsJson, "u", ref elementJson, UraniumGrp))
		{
			++_shownElements;
			UraniumTxt.text = rewardsJson["u"].AsInt.ToString("n0");
			UraniumGrp.transform.SetAsLastSibling();
		}

		if(CanShowElement(rewardsJson, "t", ref elementJson, TitaniumGrp))
		{
			++_shownElements;
			TitaniumTxt.text = rewardsJson["t"].AsInt.ToString("n0");
			TitaniumGrp.transform.SetAsLastSibling();
		}
	}
	#endregion

	T Duplicate<T>(Transform originalTr)
	{
		// SetParent keeps the clone's world transform, so local scale and rotation are copied back
		// from the original to match it.
		Transform duplicateTr = (Instantiate(originalTr.gameObject) as GameObject).transform;
		duplicateTr.SetParent(originalTr.parent);
		duplicateTr.localScale = originalTr.localScale;
		duplicateTr.localRotation = originalTr.localRotation;
		return duplicateTr.GetComponent<T>();
	}

	bool CanShowElement(JSONClass json, string key, ref JSONClass refJson, GameObject container)
	{
		// The group is hidden when its key is absent or the cap is already reached.
		bool canShow = json.ContainsKey(key) && _shownElements < MaxElementsShown;
		container.SetActive(canShow);
		refJson = canShow ? json[key].AsObject : null;
		return canShow;
	}
}
