/*
 * Shows one artifact requirement slot of the rank-up tab. Init reads the fuse table entry for the
 * titan's next rank, its category_modification key and the slot index, then compares the required
 * count with the player's inventory. It sets the count label, the lights and the icon, and returns
 * flags that FusionArtifactsPanel combines into the rank-up button state. SetSectors then fills
 * the sector widgets with the levels that contain this artifact. Hide tweens the back panel to its
 * hidden anchor.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class FusionArtifact : MonoBehaviour {

	public Text lblAmount;
	public Image frame;
	public Image img;
	public Image colorFrame;
	public string artifactId;
	public int ammount;
	public RectTransform hiddenTranform;
	public RectTransform shownTransform;
	public GameObject back;
	public FusionArtifactsPanel controller;

	private Artifact _a;

	public UIArtifactSector[] sectors;

	public Button btnLocate;

	private bool locating;

	public Image[] lights;
	
	void OnDestroy(){
		_a = null;

		hiddenTranform = null;
		shownTransform = null;
		back = null;
		controller = null; 
		lblAmount = null;

		CleanUpUtils.CleanUp(ref frame);
		CleanUpUtils.CleanUp(ref img);
		CleanUpUtils.CleanUp(ref lights);
		CleanUpUtils.CleanUp<UIArtifactSector>(ref sectors);
		CleanUpUtils.CleanUp(ref btnLocate);
	}

	void Start () {
		btnLocate.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Returns {enable, hide}. enable is true when the owned count meets the requirement or the
	/// slot has no requirement, and hide is true only for an empty slot entry. For example,
	/// required 3 and owned 5 shows a cyan "5/3" with the lights on.
	/// </summary>
	public bool[] Init(Titan titan, int i, FusionArtifactsPanel aController){
		bool enable = false, hide = false;
		controller = aController;
		locating = false;
		// Builds the lowercase "category_modification" key from the titan data's enum names.
		string titanMod = titan.titanData.category.ToString().ToLower() + "_"+ titan.titanData.modification.ToString().ToLower();
		// Looks up the next rank's config, so a rank 2 titan reads "rank_3" and slot i reads
		// "slot_i".
		JSONClass ctc = GameDataManager.Instance.objFuse["rank_"+ (titan.rank+1).ToString()].AsObject[titanMod].AsObject["slot_"+i].AsObject;
		
		
		if(ctc.Count > 0){
			// If a slot lists several entries, each pass overwrites the label, id, amount and
			// enable, so the last entry decides.
			foreach(var pair in ctc){
				int inventoryQty = 0;
				if (PlayerManager.Instance.player.artifacts.ContainsKey(pair.Key)){
					inventoryQty = PlayerManager.Instance.player.artifacts[pair.Key];
				}
				lblAmount.color = inventoryQty >= pair.Value.AsInt?Color.cyan:Color.white;
				lblAmount.text = string.Format("{0}/{1}",inventoryQty,pair.Value.AsInt);
				foreach(Image light in lights){
					light.gameObject.SetActive((inventoryQty >= pair.Value.AsInt));
				}
				artifactId = pair.Key;
				ammount = pair.Value.AsInt;
				enable = inventoryQty >= pair.Value.AsInt;
				
				//taxonomy: find matching artifact
				string buffah = pair.Key;
				// The key is upper-cased and parsed as an ArtifactRarity. A key that matches no
				// member makes Enum.Parse throw.
				ArtifactRarity rarity= (ArtifactRarity) System.Enum.Parse(typeof(ArtifactRarity), buffah.ToUpper());
				img.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(rarity);
				_a = new Artifact(rarity);
			}
			SetSectors();
		}else{
			enable = true;
			hide = true;
			ammount = 0;
		}
		// Every Init snaps the back panel to its hidden position.
		back.GetComponent<RectTransform>().anchoredPosition = hiddenTranform.anchoredPosition;

		return new bool[]{enable, hide};
	}
	
	/// <summary>
	/// Relies on _a being set by Init. Shows one sector per level while sectors remain and disables
	/// the rest. For example, 2 levels and 4 sectors show sectors 0–1 and hide 2–3, because i
	/// carries over into the second loop.
	/// </summary>
	public void SetSectors(){
		List<int> levels = GameDataManager.Instance.GetLevelsContainingArtifact(_a);
		int i=0;
		
		UnityEngine.Debug.Log(_a.name + " found in " + levels.Count);
		
		for (i=0; i<levels.Count && i<sectors.Length;i++){
			sectors[i].gameObject.SetActive(true);
			sectors[i].Init(_a, levels[i]);
		}
		for (;i<sectors.Length;i++){
			sectors[i].gameObject.SetActive(false);
		}
	}

	public void LocatePressed(){

	}

	/// <summary>
	/// Called from FusionArtifactsPanel.StartCloseArtifact, and slides the panel out over 0.3 s.
	/// </summary>
	public void Hide(){
		LeanTween.move(back.GetComponent<RectTransform>(), hiddenTranform.anchoredPosition, 0.3f).setEase(LeanTweenType.easeOutCubic);
		locating = false;
	}
	
}
