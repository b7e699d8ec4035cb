/*
 * Drives one titan slot in the team selection popup: a preview model of the titan, repair and
 * assembly timers, and buttons that spend resources or credits. Button handlers change the Titan
 * model, send the matching command to the server, charge resources and ask the shared
 * SelectTeamPopupControl_NEW to refresh the slots. Update reads the clock every frame to count
 * down assembly and repair, and it flips the widgets once a timer passes. Init must supply the
 * titan before any handler or Selectable is used; Update does nothing until then.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TitanSelectTeamPopupControl_NEW : MonoBehaviour
{
	/// <summary>
	/// Cache key used both when loading the preview model and when CleanTitan releases it.
	/// </summary>
	private const string iKey = "TitanSelected";

	#region public properties
	/// <summary>
	/// Init clears this only when resetSelected is true; nothing in this class sets it.
	/// </summary>
	[HideInInspector]
	public bool alreadySelected;

	public GameObject locker;

	public Button button;
	public Text powerText;

	public Image pilotIcon;
	public Image pilotFrame;

	public Image back;

	public Slider armorBarSlider;

	public Slider repairTimeBarSlider;
	public Text repairTimeText;

	public GameObject textDestroyedObj;
	public Slider assemblingTimeBarSlider;
	public Text assemblingTimeText;

	public GameObject textDefenderObj;
	public Image[] disabledImgs;

	public GameObject claimButton;

	public PayCreditsButton speedupButton;
	public PayCreditsButton assemblingSpeedupButton;
	public Text assemblingLabel;

	public PayResourcesButton resourcesButton;
	public PayResourcesButton assembleButton;

	public Transform titanPlace;
	public GameObject titanObj;
	#endregion
	
	#region private properties
	/// <summary>
	/// When true, Update skips all per-frame work.
	/// </summary>
	bool mustUpdate = false;
	Titan _myTitan;
	int _amountOfCreditsToSpeedUpRepair;
	/// <summary>
	/// Classes this slot accepts; null accepts any class.
	/// </summary>
	List<TitanClass> allowedClases;
	#endregion

	void OnDestroy()
	{
		speedupButton = null;
		resourcesButton = null;
		titanPlace = null;
		titanObj = null;
		armorBarSlider = null;
		repairTimeBarSlider = null;
		repairTimeText = null;
		textDestroyedObj = null;
		textDefenderObj = null;
		powerText = null;
		locker = null;
		assemblingSpeedupBtnText = null;
		assemblingTimeText = null;
		assemblingTimeBarSlider = null;
		assemblingSpeedupButton = null;
		claimButton = null;

		CleanUpUtils.CleanUp(ref button);
		CleanUpUtils.CleanUp(ref pilotIcon);
		CleanUpUtils.CleanUp(ref pilotFrame);
		CleanUpUtils.CleanUp(ref back);
		CleanUpUtils.CleanUp(ref disabledImgs);

		CleanTitan();
	}

	#region mono methods

	/// <summary>
	/// A titan can be picked only if it has a pilot, its class passes the filter (or there is no
	/// filter), and no repair is running, which endRepairTs marks as -1.
	/// </summary>
	public bool Selectable
	{
		get { return _myTitan.pilot != null && (allowedClases == null || allowedClases.Contains(_myTitan.titanClass)) && _myTitan.endRepairTs == -1; }
	}
	#endregion

	#region public methods

	public void Init(Titan t, List<TitanClass> aDesiredClass, bool resetSelected, bool mustUpdate)
	{
		_myTitan = t;
		allowedClases = aDesiredClass;
		
		if (resetSelected)
			alreadySelected = false;
		
		if (TutorialManager.instance.activeBattleTutorial != TutorialID.NONE)
			button.gameObject.name = "btnFirstTitanForTutorial";
	}

	/// <summary>
	/// Releases the preview through the caching loader using its stored URI and iKey, then clears
	/// both, so a second call does nothing.
	/// </summary>
	public void CleanTitan()
	{
		if (titanObj != null)
		{
			GenericSingleton<CachingLoader>.Instance.Destroy(titanObjUri, iKey, (string)null, false, false, !string.IsNullOrEmpty(iKey));
			titanObj = null;
			titanObjUri = string.Empty;
		}
	}

	/// <summary>
	/// Rebuilds the preview. It releases the old one, instantiates the titan's model and scales the
	/// holder by class: 43 for tank and ranged, 40 for healer and support, and unchanged for any
	/// other class. It then builds the mech structure and applies grayscale or unlit shading.
	/// </summary>
	public GameObject CreatTitanObj()
	{
		CleanTitan();

		Utils.InstantiateTitan(null, _myTitan.titanData, out titanObj, out titanObjUri, iKey, null, true, false);

		switch (_myTitan.titanClass)
		{
		case TitanClass.TANK:
		case TitanClass.RANGED:
			titanPlace.localScale = Vector3.one * 43;
			break;
		case TitanClass.HEALER:
		case TitanClass.SUPPORT:
			titanPlace.localScale = Vector3.one * 40;
			break;
		}

		PlayerPilot pilot = _myTitan.pilot;
		Mech mech = titanObj.GetComponent<Mech>();
		mech.Generate_Mech_Structure(_myTitan.titanClass);

		if (useGrayScale)
			Utils.SetGrayScaleShader(titanObj.transform);
		else
			Utils.SetUnlitShader(titanObj.transform);

		// After parenting, the local transform is reset, so the model sits at the holder's origin
		// at unit scale and the holder's class scale sizes it.
		titanObj.transform.SetParent(titanPlace);
		titanObj.transform.localScale = Vector3.one;
		titanObj.transform.localRotation = Quaternion.Euler(0,0,0);
		titanObj.transform.localPosition = Vector3.zero;
		// Every script and both named colliders are disabled so the preview stays inert. The model
		// must have children named "mesh" and "GameObject" that carry colliders, or Find returns
		// null here.
		MonoBehaviour[] scr = titanObj.GetComponentsInChildren<MonoBehaviour>();
		foreach (MonoBehaviour s in scr)
			s.enabled = false;
		
		titanObj.transform.Find("mesh").GetComponent<Collider>().enabled = false;
		titanObj.transform.Find("GameObject").GetComponent<Collider>().enabled = false;
		
		// Turned 180 degrees about Y after the rotation reset, so it faces the opposite way to the
		// holder's forward.
		titanObj.transform.Rotate(0,180,0);
		
		// Each particle system has emission switched off and is then destroyed, which leaves the
		// preview without effects.
		ParticleSystem[] ps = titanObj.transform.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in ps)
		{
			ParticlesHelper.SetEmissionEnabled(p, false);
			GameObject.Destroy(p.gameObject);
		}

		return titanObj;
	}

	public Titan MyTitan
	{
		get { return _myTitan; }
	}
	
	#endregion

	#region private methods

	#endregion

	#region callback methods
	/// <summary>
	/// The shared team popup decides selection and receives both the titan and this slot.
	/// </summary>
	public void TitanPressed()
	{
		SelectTeamPopupControl_NEW.instance.TitanPressed(_myTitan, this);
	}
	
	/// <summary>
	/// Two paths. While a repair runs (endRepairTs &gt; 0), this offers a speed-up: it finishes at
	/// once if the minutes left fit the free threshold, and otherwise opens the speed-up popup with
	/// repairCost[2], which Update also treats as the repair duration. With no repair running, it
	/// starts one that costs repairCost[0] and repairCost[1].
	/// </summary>
	public void RepairPressed()
	{
		if (_myTitan.endRepairTs > 0)
		{
			int secondsMissing = _myTitan.endRepairTs - Utils.GetTimestamp();
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

			// Example: 125 seconds left gives 125/60 = 2.08, rounded up to 3 minutes. With a free
			// threshold of 3 the repair finishes for free; with 2 the popup opens.
			if (Mathf.CeilToInt(secondsMissing / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
				FinishSpeedUpRepair();
			else
				PopupManager.Instance.ShowSpeedUp(SpeedUpType.ASSAMBLE, FinishSpeedUpRepairButCheck, _myTitan.endRepairTs, _myTitan.repairCost[2], null);
			return;
		}

		_amountOfCreditsToSpeedUpRepair = 0;
		int x = 0;
		int y = 0;
		int z = 0;
		// On a shortfall, the popup gets the missing amounts in x and y and gets RepairPressed to
		// call again. Nothing is charged.
		if( !PlayerManager.Instance.player.ResourcesAvailable(_myTitan.repairCost[0], _myTitan.repairCost[1], 0, out x, out y, out z) )
		{
			PopupManager.Instance.ShowPopupNoResources(x, y, RepairPressed);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}

		SoundManager.instance.playSound(Sounds.SID_REPAIR);

		// Costs are read before Repair runs and charged whichever way it returns.
		int minerals = _myTitan.repairCost[0];
		int crystals = _myTitan.repairCost[1];
		
		// True means the repair finished immediately, so armor is restored. False means a timed
		// repair began, so the timer bar and speed-up button replace the armor bar and the repair
		// button.
		if( _myTitan.Repair() )
		{
			_myTitan.FinishRepaired();
            _myTitan.armor = _myTitan.stats.armor;
			SelectTeamPopupControl_NEW.instance.NotSoQuickRefresh();
			powerText.gameObject.SetActive(!textDestroyedObj.activeSelf);
			MegaManager.Instance.UpdateTopBar();
		}
		else
		{
			armorBarSlider.gameObject.SetActive(false);
			repairTimeBarSlider.gameObject.SetActive(true);
			speedupButton.gameObject.SetActive(true);
			resourcesButton.gameObject.SetActive(false);
		}
		
		// The charge is logged under a key that joins the titan uid and withPilotPower after
		// "repair_".
		PlayerManager.Instance.player.RemoveResources(minerals, crystals, 0, "repair_" + _myTitan.uid + "_" + _myTitan.withPilotPower, "repair");

		// Outside battle the top bar updates again after the charge, and player data is saved in
		// every case.
		if (MegaManagerBattle.instance == null)
			MegaManager.Instance.UpdateTopBar();
		PlayerManager.Instance.player.SaveData();

	}

	/// <summary>
	/// Speed-up popup callback. It adds up the minutes of every speed-up item used, times its
	/// count, times 60, and moves endRepairTs earlier by that amount. Example: two 5-minute items
	/// give 600 seconds. If the new end time has already passed, the repair finishes; otherwise the
	/// shortened repair is sent to the server.
	/// </summary>
	void FinishSpeedUpRepairButCheck()
	{
		int totalseconds = 0;
		foreach (var item in PopupSpeedUpItems.SPEED_UPS_USED)
		{
			for (int i = 0; i < item.Value; i++) 
				totalseconds += GameDataManager.Instance.speedUps[item.Key].time * 60;
		}

		_myTitan.endRepairTs -= totalseconds;
		if (_myTitan.endRepairTs <= Utils.GetTimestamp())
			FinishSpeedUpRepair();
		else
			CommandManager.Instance.SendTitanSpeedupRepairCommand(_myTitan);
	}

	/// <summary>
	/// Sends the command, finishes the repair locally, restores full armor and swaps the timer bar
	/// back to the armor bar.
	/// </summary>
	private void FinishSpeedUpRepair()
	{
		CommandManager.Instance.SendTitanSpeedupRepairCommand(_myTitan);
		
		_myTitan.FinishRepaired();
		_myTitan.armor = _myTitan.stats.armor;

		armorBarSlider.gameObject.SetActive(true);
		repairTimeBarSlider.gameObject.SetActive(false);

		SelectTeamPopupControl_NEW.instance.NotSoQuickRefresh();
		powerText.gameObject.SetActive(!textDestroyedObj.activeSelf);

		SoundManager.instance.playSound(Sounds.SID_REPAIR);
	}

	/// <summary>
	/// Assembly requires the titan's class to be among the player's allowed classes. The alert key
	/// uses the lower-cased class name, for example tid_assembler_not_allowed_tank.
	/// </summary>
	public void AssembleButtonPressed()
	{
		if( !PlayerManager.Instance.player.allowedClasses.Contains(_myTitan.titanClass) )
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_titan_class_not_allowed") , LocalizationManager.Instance.GetText("tid_assembler_not_allowed_" + _myTitan.titanClass.ToString().ToLower()), null);
			return;
		}
		
		// The cost is recalculated before the check. cost[1] and cost[2] are the resources spent,
		// and cost[3] serves elsewhere as the assembly duration.
		_myTitan.CalculateCost();

		int x = 0;
		int y = 0;
		int z = 0;
		if( !PlayerManager.Instance.player.ResourcesAvailable(_myTitan.cost[1], _myTitan.cost[2], 0, out x, out y, out z) )
		{
			PopupManager.Instance.ShowPopupNoResources(x, y, AssembleButtonPressed);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		
		SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSEMBLE);
		// Assembly starts locally and is reported to analytics and the server, the slots refresh,
		// and only then are the resources removed.
		_myTitan.StartAssembling();
		
		AnalyticsManager.Instance.Assemble(_myTitan);

		CommandManager.Instance.SendCollectionStartCommand(_myTitan);
		
		SelectTeamPopupControl_NEW.instance.NotSoQuickRefresh();

		PlayerManager.Instance.player.RemoveResources(_myTitan.cost[1], _myTitan.cost[2], 0, "collection_" + _myTitan.uid + "_" + _myTitan.withPilotPower, "assemble");
		MegaManager.Instance.UpdateTopBar();
	}

	/// <summary>
	/// Claims locally, then tells the server and refreshes the slots.
	/// </summary>
	public void ClaimButtonPressed()
	{
		_myTitan.ClaimAssembled();
		CommandManager.Instance.SendCollectionClaimCommand(_myTitan);		
		SelectTeamPopupControl_NEW.instance.NotSoQuickRefresh();
	}

	/// <summary>
	/// Applies the same free-threshold rule as repair to the seconds until collect. The slots
	/// refresh whether or not the popup opened.
	/// </summary>
	public void SpeedupAssemblePressed()
	{
		int secondsMissing = _myTitan.collect - Utils.GetTimestamp();

		if (Mathf.CeilToInt(secondsMissing / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
		{
			FinishSpeedUpAssemble();
		}
		else
		{
			Debug.Log("aqui 4");
			PopupManager.Instance.ShowSpeedUp(SpeedUpType.ASSAMBLE, FinishSpeedUpAssembleButCheck, _myTitan.collect, _myTitan.cost[3], null);
		}

		SelectTeamPopupControl_NEW.instance.NotSoQuickRefresh();
	}

	/// <summary>
	/// Moves collect earlier by the summed speed-up time, as repair does, and finishes at once if
	/// the new time has passed.
	/// </summary>
	void FinishSpeedUpAssembleButCheck()
	{
		Debug.Log("aqui 2");
		int totalseconds = 0;
		foreach (var item in PopupSpeedUpItems.SPEED_UPS_USED)
		{
			for (int i = 0; i < item.Value; i++) 
				totalseconds += GameDataManager.Instance.speedUps[item.Key].time * 60;
		}
		
		_myTitan.collect -= totalseconds;
		if (_myTitan.collect <= Utils.GetTimestamp())
			FinishSpeedUpAssemble();
		else
			CommandManager.Instance.SendCollectionSpeedupCommand(_myTitan);
		
		SelectTeamPopupControl_NEW.instance.NotSoQuickRefresh();
	}

	/// <summary>
	/// Completes assembly on the titan, reports the speed-up to the server and plays the assembled
	/// sound.
	/// </summary>
	private void FinishSpeedUpAssemble()
	{
		Debug.Log("aqui 1");
		_myTitan.SpeedupAssembler();
		
		CommandManager.Instance.SendCollectionSpeedupCommand(_myTitan);

		SoundManager.instance.playSound(Sounds.SID_TITAN_ASSEMBLED);
		
		SelectTeamPopupControl_NEW.instance.NotSoQuickRefresh();
	}

	/// <summary>
	/// collect is -1 when no assembly is scheduled, and then only the assemble button shows. Once
	/// collect is set, the timer bar shows, with the speed-up button while time remains and the
	/// claim button once it has run out. Example: collect 10 seconds ahead shows speed-up, and
	/// collect 5 seconds ago shows claim.
	/// </summary>
	public void SetAssembleState()
	{
		rootAssembling.SetActive(_myTitan.assembling);
		assembleButton.gameObject.SetActive(_myTitan.collect == -1);
		assembleButton.SetValues(_myTitan.cost[1], _myTitan.cost[2], true);
		
		assemblingTimeBarSlider.gameObject.SetActive(_myTitan.collect > -1);
		int seconds = _myTitan.collect - Utils.GetTimestamp();
		Debug.Log("jko jo " + (_myTitan.collect > -1) + " " + (seconds > 0));
		assemblingSpeedupButton.gameObject.SetActive(_myTitan.collect > -1 && seconds > 0);
		claimButton.SetActive(_myTitan.collect > -1 && seconds <= 0);

		// The slot button is blocked during assembly. In the defense editor it is also blocked for
		// titans marked as defenders.
		button.interactable = !_myTitan.assembling && (GridControl.instance == null || (!GridControl.instance.isDefenseEditor || !_myTitan.defender));
	}

	void Update()
	{
		if (_myTitan == null || mustUpdate)
			return;

		int timestamp = Utils.GetTimestamp();

		//collect
		if (_myTitan != null && !_myTitan.collected && _myTitan.HasAllPieces() && _myTitan.collect > -1)
		{
			int assembleTime = _myTitan.collect - timestamp;

			if (Mathf.CeilToInt(assembleTime / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
				assemblingSpeedupBtnText.text = LocalizationManager.Instance.GetText("tid_speedup_free");
			else
				assemblingSpeedupBtnText.text = LocalizationManager.Instance.GetText("tid_speedup_not_free");

			if (assembleTime > 0)
			{
				assemblingTimeText.text = Utils.SecondsToTimer(assembleTime);
				
				int credits = 0;
				assemblingSpeedupButton.SetValues(credits, true);
                assemblingSpeedupButton.gameObject.SetActive(true);
				
				// Progress treats collect minus cost[3] as the start and cost[3] as the length,
				// with a floor of 0.12 so the bar never looks empty.
				assemblingTimeBarSlider.value = Mathf.Max(0.12f, Utils.GetProgressBarValue(_myTitan.collect - _myTitan.cost[3], _myTitan.cost[3]));
			}
			else
			{
                assemblingTimeBarSlider.gameObject.SetActive(false);
                assemblingSpeedupButton.gameObject.SetActive(false);

                claimButton.SetActive(true);
			}
			// Timer and label alternate each second by the parity of the remaining seconds: 40
			// shows the timer and 41 shows the label.
			assemblingTimeText.gameObject.SetActive(Mathf.RoundToInt(assembleTime) % 2 == 0);
			assemblingLabel.gameObject.SetActive(Mathf.RoundToInt(assembleTime) % 2 == 1);
		}
		
		//repair
		if (_myTitan.endRepairTs > 0 && _myTitan.endRepairTs <= timestamp)//just repaired
		{
			_myTitan.FinishRepaired();
			armorBarSlider.gameObject.SetActive(true);
			repairTimeBarSlider.gameObject.SetActive(false);
			armorBarSlider.minValue = 0;
			armorBarSlider.maxValue =  _myTitan.stats.armor;
			armorBarSlider.value = _myTitan.armor;

			SelectTeamPopupControl_NEW.instance.NotSoQuickRefresh();
			powerText.gameObject.SetActive(!textDestroyedObj.activeSelf);
		}
		else if (_myTitan.endRepairTs > 0)
		{
			int repairTime = _myTitan.endRepairTs - timestamp;
			
			if (Mathf.CeilToInt(repairTime / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
				speedupBtnText.text = LocalizationManager.Instance.GetText("tid_speedup_free");
			else
				speedupBtnText.text = LocalizationManager.Instance.GetText("tid_speedup_not_free");

			// The bar's maximum is 1.12 and 0.12 is added to the progress, so a repair that has
			// just started still shows a sliver. The start time is endRepairTs minus
			// repairCost[2].
			repairTimeBarSlider.maxValue = 1.12f;
			repairTimeBarSlider.value = Utils.GetProgressBarValue(_myTitan.endRepairTs - _myTitan.repairCost[2], _myTitan.repairCost[2]) + 0.12f;
			repairTimeText.text = Utils.SecondsToTimer(_myTitan.endRepairTs - timestamp);
			
			_amountOfCreditsToSpeedUpRepair = 0;
		}
	}

	public bool useGrayScale;
	public Text speedupBtnText;
	public Text assemblingSpeedupBtnText;
	public GameObject rootAssembling;

	/// <summary>
	/// Passing true clears the material on every listed image. Passing false, the default, gives
	/// them the shared disabled material.
	/// </summary>
	public void SetEnabledOrDisabled(bool isOn = false)
	{
		if (disabledImgs == null)
			return;

		foreach (var item in disabledImgs) {
			item.material = isOn ? null : SharedImagesManagerEx.Instance.disabledUI;
		}
	}

	/// <summary>
	/// URI of the loaded preview, which CleanTitan needs to release it; empty when no preview is
	/// loaded.
	/// </summary>
	string titanObjUri;
	#endregion
}
