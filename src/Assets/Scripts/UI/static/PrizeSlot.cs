/*
 * Fills one prize row from a JSON entry whose key is the lowest position and whose position_max
 * field is the highest. Each reward group (piece, pilots, artifacts, speed-ups, credits, uranium,
 * titanium) is shown only if its key exists and the MaxElementsShown limit is not yet reached.
 * CanShowElement checks this and also toggles the group's container. Groups with several entries
 * reuse the template for the first entry and clone it for the rest. Each shown group is moved to
 * the end of its parent, so rows keep this order.
 */
using System.Collections.Generic;

using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class PrizeSlot : MonoBehaviour {

	public Text PositionTxt;

	public GameObject[] BadgesArray;

	[Header("Piece")]
	public CardPiece PieceGrp;

	[Header("Pilot")]
	public ImageTextLink PilotGrp;

	[Header("Artifact")]
	public ImageTextLink ArtifactGrp;

	[Header("Speed Up")]
	public ImageTextLink SpeedUpGrp;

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
	/// Counts the reward entries shown so far; Init does not reset it, so calling Init twice on the
	/// same slot keeps counting.
	/// </summary>
	private int _shownElements = 0;
	public int MaxElementsShown = 4;

	public void Init (int position, System.Collections.Generic.KeyValuePair<string, JSONClass> kp)
	{
		JSONClass elements = null;
		JSONClass data = kp.Value;

		int minPos = int.Parse(kp.Key);
		int maxPos = data["position_max"].AsInt;

		// Positions beyond the badge count reuse the last badge: with 3 badges, position 2 uses
		// index 1 and position 10 uses index 2.
		BadgesArray[Mathf.Min(minPos,BadgesArray.Length)-1].SetActive(true);

		// A range of one position shows a single number; otherwise the text is "min - max".
		if(minPos==maxPos){
			PositionTxt.text = minPos.ToString("n0");
		} else {
			PositionTxt.text = minPos + " - " + maxPos;
		}

		//Pieza
		if(CanShowElement(data,"pieces",out elements,PieceGrp.gameObject)){
			_shownElements++;
			PieceGrp.Init(PlayerTitanPart.CreateFromTitanJSON(elements,false),null,false,0.3f);
		}

		//Pilotos
		if(CanShowElement(data,"pilots",out elements,PilotGrp.gameObject)){
			bool first = true;
			foreach(KeyValuePair<string,SimpleJSON.JSONNode> kvp in elements){
				// The limit is also checked per entry, so a group can be cut partway: with 3 shown
				// and a limit of 4, only one pilot appears.
				if(_shownElements>=MaxElementsShown){
					break;
				}
				_shownElements++;

				ImageTextLink link = first ? PilotGrp : Duplicate(PilotGrp.transform);
				first = false;

				link.Img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(kvp.Key);
				link.Txt.text = kvp.Value;
				link.transform.SetAsLastSibling();
			}
		}

		//Artefactos
		if(CanShowElement(data,"artifacts",out elements,ArtifactGrp.gameObject)){
			bool first = true;
			foreach(KeyValuePair<string,SimpleJSON.JSONNode> kvp in elements){
				if(_shownElements>=MaxElementsShown){
					break;
				}
				_shownElements++;

				ImageTextLink link = first ? ArtifactGrp : Duplicate(ArtifactGrp.transform);
				first = false;

				link.Img.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(kvp.Key);
				link.Txt.text = kvp.Value.Value;
				link.transform.SetAsLastSibling();
			}
		}

		//Speed Ups
		if(CanShowElement(data,"speedups",out elements,SpeedUpGrp.gameObject)){
			bool first = true;
			foreach(KeyValuePair<string,SimpleJSON.JSONNode> kvp in elements){
				if(_shownElements>=MaxElementsShown){
					break;
				}
				_shownElements++;

				ImageTextLink link = first ? SpeedUpGrp : Duplicate(SpeedUpGrp.transform);
				first = false;

				// Speed-up keys start at 1 while sprites are indexed from 0, so key 1 takes sprite
				// 0.
				link.Img.sprite = SharedImagesManagerEx.Instance.GetSpeedUpSprite(int.Parse(kvp.Key) - 1);
				link.Txt.text = "x " + kvp.Value.Value;
				link.transform.SetAsLastSibling();
			}
		}

		//Creditos
		if(CanShowElement(data,"c",out elements,CreditsGrp)){
			_shownElements++;

			CreditsTxt.text = data["c"].AsInt.ToString("n0");
			CreditsGrp.transform.SetAsLastSibling();
		}

		//Uranio
		if(CanShowElement(data,"u",out elements,UraniumGrp)){
			_shownElements++;

			UraniumTxt.text = data["u"].AsInt.ToString("n0");
			UraniumGrp.transform.SetAsLastSibling();
		}

		//Titanio
		if(CanShowElement(data,"t",out elements,TitaniumGrp)){
			_shownElements++;

			TitaniumTxt.text = data["t"].AsInt.ToString("n0");
			TitaniumGrp.transform.SetAsLastSibling();
		}
	}

	private ImageTextLink Duplicate(Transform linkTr){
		// The clone is parented beside the template and copies its local scale and rotation.
		Transform newLink = Instantiate(linkTr.gameObject).transform;
		newLink.SetParent(linkTr.parent);
		newLink.localScale = linkTr.localScale;
		newLink.localRotation = linkTr.localRotation;

		return newLink.GetComponent<ImageTextLink>();
	}

	private bool CanShowElement(JSONClass json, string key, out JSONClass refJson, GameObject container){
		// A missing key or a full limit hides the container and returns a null object.
		bool show = json.ContainsKey(key) && _shownElements < MaxElementsShown;
		container.SetActive(show);
		refJson = show ? json[key].AsObject : null;
		return show;
	}
}
