/*
 * Drives one titan card in the battle HUD. Each card adds itself to a static list. init stores the
 * titan and builds a display-only 3D copy of it under titanPlace. OnClick either focuses a titan
 * that is already deployed or starts deploying it. After init, Update runs every frame: it
 * re-zeroes the copy if it has turned, and greys out and lowers the card once the titan's stats
 * report death. CURRENT_CLICKED_TITAN_BUTTON holds the last clicked card so that the next click
 * can switch off its selection marker. OnDestroy hands the copy back to the CachingLoader under
 * the same key that created it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UITitanButton : MonoBehaviour
{
	public static List<UITitanButton> ALL_TITAN_BUTTONS;
	public static UITitanButton CURRENT_CLICKED_TITAN_BUTTON;

	public GameObject tankPrefab, rangedPrefab, supportPrefab;

	public GameObject myTitan;
	public StatsControl myTitanStatsControl;
	public bool titanDeployed;
	public bool initiated;
	public bool hidden;
	public bool big;
	public Slider armorSlider;
	public Image pilotImage, titanImage;
	public GameObject xImageObj;

	public GameObject sellectImageObject; // Once the object is sellected, this object will be active to indicate that object is sellected now
	
	public Transform titanPlace;
	public GameObject titanObj;

	/// <summary>
	/// Clears the deployed, initiated and hidden flags on every registered card and leaves the
	/// visuals alone. It creates the list first, so it can run before any card has woken.
	/// </summary>
	public static void resetAllTitanSelectButtons()
	{
		if (ALL_TITAN_BUTTONS == null)
			ALL_TITAN_BUTTONS = new List<UITitanButton>();
		foreach (UITitanButton b in ALL_TITAN_BUTTONS)
		{
			b.initiated = false;
			b.titanDeployed = false;
			b.hidden = false;
		}
	}

	public Image pilotFrame;
	public GameObject[] mySmallSkillsIcons;

	void OnDestroy()
	{
		if (titanObj != null)
		{
			// Runs only while the loader singleton still exists. The last argument is true
			// whenever iKey is non-empty.
			if (GenericSingleton<CachingLoader>.Instance != null)
				GenericSingleton<CachingLoader>.Instance.Destroy(instantiadedUri, iKey, null, false, false, !string.IsNullOrEmpty(iKey));
			titanObj = null;
			instantiadedUri = string.Empty;
		}
	}

	void Awake()
	{
		if (ALL_TITAN_BUTTONS == null)
			ALL_TITAN_BUTTONS = new List<UITitanButton>();
		// Each card registers itself when it wakes; resetAllTitanSelectButtons walks this list.
		ALL_TITAN_BUTTONS.Add(this);
	}
	
	public void CreatTitanObj(Titan t)
	{
		// Instantiates the model into titanObj and records its uri under iKey, so that OnDestroy
		// can release it through the same loader.
		Utils.InstantiateTitan(null, t.titanData, out titanObj, out instantiadedUri, iKey, null);
		PlayerPilot pilot = t.pilot;
		Mech mech = titanObj.GetComponent<Mech>();

		mech.Generate_Mech_Structure(t.titanClass);

		MegaManagerBattle.instance.titansOnButtons.Add(titanObj);
		
		titanObj.transform.SetParent(titanPlace);
		titanObj.transform.localScale = Vector3.one;
			titanObj.transform.localRotation = Quaternion.Euler(0, 0, 0);
			titanObj.transform.localPosition = new Vector3(0, 0, 0);
		// The copy is for display only. Every script in it is disabled, the colliders on its
		// "mesh" and "GameObject" children are switched off, and each particle object is
		// destroyed.
		MonoBehaviour[] mono = titanObj.GetComponentsInChildren<MonoBehaviour>();
		foreach (MonoBehaviour m in mono)
		{
			m.enabled = false;
		}
		titanObj.transform.Find("mesh").GetComponent<Collider>().enabled = false;
		titanObj.transform.Find("GameObject").GetComponent<Collider>().enabled = false;
		ParticleSystem[] ps = titanObj.transform.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in ps)
		{
			p.enableEmission = false;
			Destroy(p.gameObject);
		}
		
		Utils.SetTitanShader(titanObj.transform,SharedImagesManagerEx.Instance.defensesShader);
	}

	public void OnClick()
	{
		if (GlobalVariables.GAME_FINISHED)
  			return;
		if (myTitan == null)
			return;
		
		if (InfoBattlePanelManager.INFO_POPUP_ON)
			return;
		
		// Set before any branch runs, so the grid ignores the next tap.
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;

		// Moves the selection marker from the previously clicked card to this one.
		if (CURRENT_CLICKED_TITAN_BUTTON)
			CURRENT_CLICKED_TITAN_BUTTON.sellectImageObject.SetActive(false);
		
		sellectImageObject.SetActive(true);
		
		SkillsManager.instance.ClearAllSkillsInits(false);
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		
		// Deployed titan: cancel any pending deployment and show the skill panel. Pan the camera
		// only if the titan is off screen. Then select the titan by sending it OnMouseUp.
		if (titanDeployed)
		{
			if (TitanSelectButtonsManager.instance.deployingTitan)
			{
				EffectsManager.instance.turnOnOffFlashingLastLeftSlot(false);
				TitanSelectButtonsManager.instance.deployingTitan = false;
			}
				
			if (!TitanSelectButtonsManager.instance.skillPanelShown)
				TitanSelectButtonsManager.instance.initPanelSkills();
			
			if (!Tools.CheckIfPointIsOnScreen(Tools.GetScreenPositionFromWorldPosition(myTitan.transform.position, 0), 0, 0))
				CameraControl.instance.target = myTitan.transform;
			myTitan.SendMessage("OnMouseUp");
		}
		else
		{
			// Undeployed titan whose object ID isn't blocked: clear the current selection and hide
			// the skill panel. Then aim the camera at the mesh of the last left slot and ask the
			// manager to deploy this titan's battle object.
			if (!myTitanStatsControl.myBattleComponent._myObjectID.blocked)
			{
				if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != null)
				{
					MoveAndSelectComponent.SELECTED_OBJECT.moveAndSelectComponent.destroySelectionPlane();
					MoveAndSelectComponent.SELECTED_OBJECT.moveAndSelectComponent.myCollider.enabled = true;
					MoveAndSelectComponent.SELECTED_OBJECT = null;
					
					SkillsManager.instance.ClearAllSkillsInits(false);
				}
				
				if (TitanSelectButtonsManager.instance.skillPanelShown)
					TitanSelectButtonsManager.instance.hidePanelSkills();
				CameraControl.instance.target = Tools.GetLastLeftSlot().Find("mesh");
				TitanSelectButtonsManager.instance.deployThisTitan(myTitan.GetComponent<ObjectID>().myBattleObject);
			}
		}

		// Recorded even when the click did nothing else, for example on a blocked titan that isn't
		// deployed.
		CURRENT_CLICKED_TITAN_BUTTON = this;
	}

	public void init(Titan t)
	{
		initiated = true;
		_t = t;
		CreatTitanObj(_t);
	}
	private Titan _t;
	private string instantiadedUri;
	private string iKey = "UITitanButton";
	
	/// <summary>
	/// Puts the copy back to zero rotation and position whenever its rotation is non-zero, and
	/// repeats the disabling done in CreatTitanObj. Update also calls it on every frame after init.
	/// </summary>
	void OnEnable()
	{
		if (titanObj != null)
		{
			if (titanObj.transform.localRotation.eulerAngles != Vector3.zero)
			{
				titanObj.transform.localRotation = Quaternion.Euler(0, 0, 0);
				titanObj.transform.localPosition = new Vector3(0, 0, 0);
				MonoBehaviour[] mono = titanObj.GetComponentsInChildren<MonoBehaviour>();
				foreach (MonoBehaviour m in mono)
				{
					m.enabled = false;
				}
				titanObj.transform.Find("mesh").GetComponent<Collider>().enabled = false;
				titanObj.transform.Find("GameObject").GetComponent<Collider>().enabled = false;
				ParticleSystem[] ps = titanObj.transform.GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem p in ps)
				{
					p.enableEmission = false;
					Destroy(p.gameObject);
				}
			}
		}
	}
	void Update()
	{
		if (!initiated)
			return;

		OnEnable();
		
		// The hidden flag makes this run once, on the first frame isDead is seen; later frames
		// skip it.
		if (myTitanStatsControl.isDead && !hidden)
		{
			hidden = true;
			UnDeDisabled();
		}
	}

	/// <summary>
	/// Gives every child image the disabledUI material and halves its colour, alpha included, so
	/// white (1,1,1,1) becomes (0.5,0.5,0.5,0.5). Then it moves each direct child down 70 units and
	/// makes every child button non-interactable.
	/// </summary>
	void UnDeDisabled()
	{
		Image[] images = gameObject.GetComponentsInChildren<Image>();
		foreach (Image image in images)
		{
			image.material = SharedImagesManagerEx.Instance.disabledUI;
			image.color /= 2;
		}
		
		foreach (Transform tr in transform)
		{
			// Expects each direct child to carry a RectTransform.
			tr.GetComponent<RectTransform>().anchoredPosition = new Vector2(tr.GetComponent<RectTransform>().anchoredPosition.x, tr.GetComponent<RectTransform>().anchoredPosition.y - 70);
		}
		
		Button[] buttons = gameObject.GetComponentsInChildren<Button>();
		foreach (Button button in buttons)
		{
			button.interactable = false;
		}
	}
}
