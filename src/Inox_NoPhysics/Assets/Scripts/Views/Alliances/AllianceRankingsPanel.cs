/*
 * Loads the alliance ranking from the PVP service, sorts it and builds one bar per alliance by
 * cloning a hidden template bar. Tapping a bar swaps the list for the alliance info panel, and
 * BackPressed swaps them back. Requests raise the parent's loading blocker first and hand it the
 * reply or error afterwards. A failed load switches the parent to the player's own alliance view.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

public class AllianceRankingsPanel : MonoBehaviour {
	
	public GameObject panelList;
	public MyAllianceRankingScreen allianceInfoPanel;
	public AllianceRankingsGridBar barAlliancePrefab;

	[HideInInspector]public MyAlliancePanel controller;
	
	private List<GameObject> bars;
	private JSONClass allianceInfo;


	private void OnDestroy() {
		panelList = null;
		allianceInfoPanel = null;
		barAlliancePrefab = null;
		controller = null;
		allianceInfo = null;
		CleanUpUtils.CleanUp(ref bars);
	}

	/// <summary>
	/// Destroys the bars from any earlier load before rebuilding, so repeated calls, including the
	/// retry from DidntGetAlliance, do not stack rows.
	/// </summary>
	public void Init(MyAlliancePanel aC)
	{
		if (bars != null) {
			foreach (GameObject g in bars) {
				Destroy(g);
			}
		}
		panelList.SetActive(true);
		allianceInfoPanel.gameObject.SetActive(false);
		// The template stays hidden; only its clones are shown.
		barAlliancePrefab.gameObject.SetActive(false);
		bars = new List<GameObject>();
		controller = aC;
		ObmelorDictionary<string, string> parameters = Utils.CreateCommonDictionary("-1");
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		PVPCommunicationManager.Instance.StartCallService("/alliance/ranking",
			"GET",
			parameters,
			GotAllAliances,
			ErrorGettingAliances);
	}

	/// <summary>
	/// Orders alliances by wonders descending, then by power descending, and returns 0 when both
	/// are equal. For example, 3 wonders with power 500 ranks above 2 wonders with power 900; with
	/// equal wonders, power 900 ranks above 500.
	/// </summary>
	private int SortAlliances(JSONClass a, JSONClass b) {
		if (a["wonders"].AsInt < b["wonders"].AsInt) {
			return 1;
		} else if (a["wonders"].AsInt > b["wonders"].AsInt) {
			return -1;
		}
		if (a["power"].AsInt < b["power"].AsInt) {
			return 1;
		} else if (a["power"].AsInt > b["power"].AsInt) {
			return -1;
		}
		return 0;
	}
	
	private void PopulateAllianceBars(JSONClass json)
	{
		barAlliancePrefab.gameObject.SetActive(false);
		
		List<JSONClass> alliances = new List<JSONClass>();
		foreach (JSONNode n in json["data"].AsArray) {
			alliances.Add(n.AsObject);
		}

		alliances.Sort(SortAlliances);

		// i is the 1-based place given to each bar in sorted order.
		int i = 1;

		foreach (JSONClass alliance in alliances)
		{
			GameObject go;
			
			go = barAlliancePrefab.gameObject;
			// Each clone is parented under the template's parent and copies its local scale,
			// rotation and position.
			go = ObjectsInstantiator.LoadObject(barAlliancePrefab.gameObject);
			go.transform.SetParent(barAlliancePrefab.transform.parent);
			go.transform.localScale = barAlliancePrefab.transform.localScale;
			go.transform.localRotation = barAlliancePrefab.transform.localRotation;
			go.transform.localPosition = barAlliancePrefab.transform.localPosition;

			go.SetActive(true);
			bars.Add(go);
			
			AllianceRankingsGridBar barController = go.GetComponent<AllianceRankingsGridBar>();
			barController.Init(alliance, this, i);
			i++;
		}
	}
	
	/// <summary>
	/// The bars are built before the reply is passed to the blocker.
	/// </summary>
	public void GotAllAliances(JSONClass json)
	{
		Debug.Log("GOT ALLIANCES FOR RANKING: " + json.ToString());

		PopulateAllianceBars(json);
		
		controller.blocker.ShowMsg(json.ToString(), 0);
	}
	
	/// <summary>
	/// On failure the parent is switched to its own-alliance view.
	/// </summary>
	public void ErrorGettingAliances(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg, 0);
		controller.MyAliancePressed();
	}
	
	/// <summary>
	/// The info panel receives this panel as its controller and loads the chosen alliance itself.
	/// </summary>
	public void AlliancePressed(int alliance)
	{
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		panelList.SetActive(false);
		allianceInfoPanel.gameObject.SetActive(true);
		allianceInfoPanel.Init(alliance, this, null);
	}
	
	/// <summary>
	/// Keeps the data object of the alliance reply in allianceInfo.
	/// </summary>
	public void GotAlliance(JSONClass json)
	{
		Debug.Log(json);
		controller.blocker.ShowMsg(json.ToString(), 0);
		allianceInfo = json["data"].AsObject;
	}
	
	/// <summary>
	/// Reloads the whole ranking list after reporting the error.
	/// </summary>
	public void DidntGetAlliance(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg, 0);
		Init(controller);
	}
	
	public void BackPressed()
	{
		panelList.SetActive(true);
		allianceInfoPanel.gameObject.SetActive(false);
	}
}
