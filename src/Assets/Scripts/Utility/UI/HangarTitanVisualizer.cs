/*
 * Shows one titan collection slot in a hangar: it builds a max-stat titan from
 * TitanCollectionData, loads its model under rootNode, and fills labels, pilot widget and panels
 * from the player's runtime titan. PreInit stores the data and controller and picks a
 * CommonHangarVisualizerLogic or ShowOffHangarVisualizerLogic strategy from isInCommonHangar.
 * Update then waits for an initialized controller and runs PostInit once the slot is in the
 * viewport; PostInit leads through Init, InstantiateTitan and RefreshData, and UpdateLogic runs on
 * later frames. The repair, assemble, speed-up and claim handlers change the runtime titan, spend
 * resources, send a CommandManager command and call RefreshData again. Mode-specific choices go to
 * _visualizerLogic, which receives this instance and calls back into public members such as
 * SetPanelsState, SetLife and GetMech.
 */
#pragma warning disable 0649
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements ITitanVisualizable. Its public fields are Unity-serialized references to the slot's
/// widgets, skeleton prefabs and effects.
/// </summary>
public class HangarTitanVisualizer : MonoBehaviour, ITitanVisualizable
	{
		private const float SparkInterval = 1f;

		private const float TimeAlternate = 2f;

		public Text StarsTxt;

		public Text LevelTxt;

		public TitanClass titanClass;

		public Transform rootNode;

		public GameObject tankSkeleton;

		public GameObject rangedSkeleton;

		public GameObject supportSkeleton;

		public Material grayEffect;

		public Titan titan;

		public Titan collectionTitan;

		public Text lblPower;

		public Text lblTitanName;

		public Text lblNameCentered;

		public Image imgClass;

		public GameObject lblDestroyed;

		public Slider lifeProgressBar;

		public PayResourcesButton repairButton;

		public Slider repairProgressBar;

		public PayCreditsButton speedButton;

		public PayCreditsButton assembleSpeedUp;

		public Button claimAssembled;

		public Slider assembleProgressBar;

		public HangarBuilding assembler;

		public PayResourcesButton assembleButton;

		public UINewAcademyPilot pilot;

		public Vector3 tankSize;

		public Vector3 rangedSize;

		public Vector3 supportSize;

		public GameObject repairParticlePrefab;

		private GameObject repairParticleObject;

		public GameObject titanPieceParticle;

		public Text[] texts;

		public Text lblTimerAssembler;

		public Text lblActionAssembler;

		public Text lblTimerRepair;

		public Text lblActionRepair;

		public Color colorNormal;

		public Vector3 titanScale;

		public Transform platform;

		public Vector3 initialPos;

		public TitanCollectionData collectionData;

		public int collectionId;

		public Transform assembledParticlesTr;

		/// <summary>
		/// Read only in PreInit to choose the logic strategy, so a change made through
		/// SetIsInCommonHangar takes effect at the next PreInit.
		/// </summary>
		public bool isInCommonHangar = true;

		private IHangarController _controller;

		/// <summary>
		/// Filled by StoreInitMaterials, keyed by renderer, each value a separate array of that
		/// renderer's materials at snapshot time.
		/// </summary>
		private ObmelorDictionary<MeshRenderer, Material[]> _oldMaterials;

		private Mech _mech;

		private const string IKey = "";

		/// <summary>
		/// While false, SetPiece overwrites lblPower with the pilot-inclusive power.
		/// </summary>
		private bool _detailed;

		/// <summary>
		/// Cleared by PreInit and set only by PostInit once the slot is on screen; RefreshData does
		/// nothing while it is false.
		/// </summary>
		private bool _inited;

		/// <summary>
		/// Kept from PreInit and handed to InitEndLogic on the first Init.
		/// </summary>
		private bool _delayedShow;

		private Transform _transform;

		/// <summary>
		/// Timestamp of the last spark; starts at 0, so the first ShowSparks call with a positive
		/// time above 1 spawns one.
		/// </summary>
		private int _lastSparkTs;

		/// <summary>
		/// Written by Utils.InstantiateTitan and needed by CleanUpTitan to release the model
		/// through CachingLoader.
		/// </summary>
		private string _titanUri;

		private Text _speeduBtnText;

		private Text _speeduBtnRepairText;

	    public Image bgOpen;

		public Image bgClosed;

		public GameObject rootNew;

		public GameObject lblTitanCompleted;

		/// <summary>
		/// Created in PreInit; Update, Init, RefreshData and most handlers call into it, so PreInit
		/// must run first.
		/// </summary>
		private IChangableHangarVisualizerLogic _visualizerLogic;

		private GameObject _objTitan;

		/// <summary>
		/// Stays -1 until SetIndex is called.
		/// </summary>
		private int _index = -1;

		/// <summary>
		/// Passed to both loading and destroying of the model so the CachingLoader calls share a
		/// tag.
		/// </summary>
		private string _loadTag;


		public HangarTitanVisualizer()
		{
		}

		/// <summary>
		/// Drops references, then calls CleanUpTitan last, while _titanUri still names the loaded
		/// model.
		/// </summary>
		private void OnDestroy()
		{
			platform = null;
			lblTimerAssembler = null;
			lblActionAssembler = null;
			lblTimerRepair = null;
			lblActionRepair = null;
			lblTitanName = null;
			lblNameCentered = null;
			repairParticlePrefab = null;
			repairParticleObject = null;
			titanPieceParticle = null;
			StarsTxt = null;
			LevelTxt = null;
			pilot = null;
			assembleProgressBar = null;
			assembler = null;
			rootNode = null;
			tankSkeleton = null;
			rangedSkeleton = null;
			supportSkeleton = null;
			_controller = null;
			grayEffect = null;
			titan = null;
			_mech = null;
		    lblPower = null;
			lblDestroyed = null;
			lifeProgressBar = null;
			repairButton = null;
			repairProgressBar = null;
			speedButton = null;
			assembleSpeedUp = null;
			_visualizerLogic = null;
            CleanUpUtils.CleanUp(ref bgOpen);
            CleanUpUtils.CleanUp(ref bgClosed);
            CleanUpUtils.CleanUp(ref texts);

            CleanUpUtils.CleanUp(ref _oldMaterials);
            CleanUpUtils.CleanUp(ref imgClass);
            CleanUpUtils.CleanUp(ref claimAssembled);
            CleanUpTitan();
        }

		public void CleanUpTitan()
		{
			// Without a CachingLoader the model cannot be released that way, so it is only logged.
			if (_objTitan != null && CachingLoader.Instance == null)
			{
				DebugUtils.Log($"Not deleted: {_objTitan.name} tag:  {_loadTag}", Color.red);
			}
			if (_objTitan != null && CachingLoader.Instance != null)
			{
				CachingLoader.Instance.Destroy(_titanUri, string.Empty, _loadTag, registerTag: false, deallocateAssets: false, solveDependencies: !string.IsNullOrEmpty(string.Empty));
			}
			// Cleared in both branches, so a later call does not try to release the same model
			// again.
			_objTitan = null;
			_titanUri = string.Empty;
		}

		/// <summary>
		/// The first initialization is lazy: nothing happens until a controller is set and reports
		/// initialized, and PostInit keeps returning early while the slot is off screen.
		/// UpdateLogic still runs on those frames.
		/// </summary>
		private void Update()
		{
			if (_controller == null || !_controller.IsInitialized())
			{
				return;
			}
			if (!_inited)
			{
				PostInit();
			}
			_visualizerLogic.UpdateLogic(this);
		}

		/// <summary>
		/// Must run before Update can do anything, because it sets _controller and
		/// _visualizerLogic. Clearing _inited makes the next Update run PostInit again. The
		/// platform's current local position is saved as initialPos before AwakeLogic and then
		/// PreInitLogic run.
		/// </summary>
		public void PreInit(TitanCollectionData aCollectionData, IHangarController aController, bool delayShow = false, string loadTag = null)
		{
			collectionData = aCollectionData;
			_controller = aController;
			_delayedShow = delayShow;
			_inited = false;
			_loadTag = loadTag;

			collectionId = collectionData.id;

			_visualizerLogic = isInCommonHangar ? (IChangableHangarVisualizerLogic)new CommonHangarVisualizerLogic() : new ShowOffHangarVisualizerLogic();

			_transform = transform;
			initialPos = platform.localPosition;
			_visualizerLogic.AwakeLogic(this);
			_visualizerLogic.PreInitLogic(this);
		}

		/// <summary>
		/// Hides both backgrounds, the parent objects of both name labels, and the assemble button.
		/// </summary>
		public void DisableAllUI()
		{
			bgOpen.gameObject.SetActive(false);
			bgClosed.gameObject.SetActive(false);
			lblTitanName.gameObject.transform.parent.gameObject.SetActive(false);
			lblNameCentered.gameObject.transform.parent.gameObject.SetActive(false);
			assembleButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Returns without setting _inited when the slot is off screen, so Update retries each
		/// frame. Otherwise it takes the runtime titan from the logic and builds a separate
		/// collection titan. That titan's four parts are max-stat pieces for the collection's
		/// class, modification, category and lower-cased attack type, and each part links back to
		/// it before CalculateStats runs.
		/// </summary>
		public void PostInit()
		{
			if (!MathHelper.IsInViewport(_transform.position))
			{
				return;
			}
			// Set before Init so the RefreshData call inside Init does not return early.
			_inited = true;

			Titan titanRT = _visualizerLogic.GetTitanRT(this);

			var arm_left = PlayerTitanPart.CreateTitanPieceMaxStats(TitanPartType.ARM, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
			var arm_right = PlayerTitanPart.CreateTitanPieceMaxStats(TitanPartType.ARM, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
			var legs = PlayerTitanPart.CreateTitanPieceMaxStats(TitanPartType.LEGS, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
			var body = PlayerTitanPart.CreateTitanPieceMaxStats(TitanPartType.BODY, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
			var collectionTitan = new Titan(collectionData.titanClass);

			// The collection id becomes the titan's uid as a string, for example id 7 gives uid
			// "7".
			collectionTitan.uid = collectionData.id.ToString();

			arm_left.titan = collectionTitan;
			arm_right.titan = collectionTitan;
			legs.titan = collectionTitan;
			body.titan = collectionTitan;

			collectionTitan.arm_left = arm_left;
			collectionTitan.arm_right = arm_right;
			collectionTitan.legs = legs;
			collectionTitan.body = body;

			collectionTitan.CalculateStats();

			Init(collectionTitan, titanRT, _controller, _delayedShow);
		}

		/// <summary>
		/// Releases any previous model and destroys rootNode's children, then sets the scale per
		/// class. For example, TANK gives rootNode a local scale of (140,140,140), and HEALER uses
		/// the SUPPORT size. A class outside the switch leaves the scale as it was. The local
		/// position is saved before and restored after.
		/// </summary>
		public void InstantiateTitan()
		{
			CleanUpTitan();

			rangedSize = Vector3.one * 120;
			tankSize = Vector3.one * 140;
			supportSize = Vector3.one * 125;

			var pos = rootNode.localPosition;

			foreach (Transform child in rootNode)
			{
				Destroy(child.gameObject);
			}
			switch (collectionData.titanClass)
			{
				case TitanClass.RANGED:
					rootNode.transform.localScale = rangedSize;
					titanScale = rangedSize;
					break;
				case TitanClass.TANK:
					rootNode.transform.localScale = tankSize;
					titanScale = tankSize;
					break;
				case TitanClass.SUPPORT:
					rootNode.transform.localScale = supportSize;
					titanScale = supportSize;
					break;
				case TitanClass.HEALER:
					rootNode.transform.localScale = supportSize;
					titanScale = supportSize;
					break;
			}

			rootNode.transform.localPosition = pos;

			// Outputs _objTitan and _titanUri, which CleanUpTitan later relies on; the model is
			// then centred on rootNode.
			Utils.InstantiateTitan(rootNode.gameObject, collectionData, out _objTitan, out _titanUri, IKey, _loadTag, isInCommonHangar);
			_objTitan.transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Order matters: titan gets the runtime titan (RefreshData tolerates null) and
		/// collectionTitan gets the built one. The model must exist before its Mech is looked up
		/// and before the materials logic runs. RefreshData then fills the UI before InitEndLogic
		/// finishes the setup.
		/// </summary>
		private void Init(Titan t, Titan rt, IHangarController aController, bool delayShow = false)
		{
			repairButton.gameObject.name = "repairButtonTitan";
			assembler = _visualizerLogic.GetAssembler(this);
			titan = rt;
			collectionTitan = t;
			InstantiateTitan();
			_mech = _objTitan.GetComponentInChildren<Mech>();
		    _visualizerLogic.InitSetMaterialsLogic(this, rt);
			_controller = aController;
			RefreshData();
		    _visualizerLogic.InitEndLogic(this, delayShow);
		}

		/// <summary>
		/// Reapplies materials and refreshes the UI for the stored runtime titan without reloading
		/// the model; InitEndLogic gets the default delayShow.
		/// </summary>
		public void ReInit()
		{
			_visualizerLogic.InitSetMaterialsLogic(this, titan);
			RefreshData();
			_visualizerLogic.InitEndLogic(this);
		}

		public void Reset()
		{
		}

		/// <summary>
		/// Needs _mech, which Init or LoadSkeleton sets.
		/// </summary>
		public void ShowTitan()
		{
			_mech.gameObject.SetActive(true);
		}

		/// <summary>
		/// Snapshots every MeshRenderer under rootNode. Each renderer gets a new array, so later
		/// assignments to its materials do not alter the stored list.
		/// </summary>
		public void StoreInitMaterials()
		{
			_oldMaterials = new ObmelorDictionary<MeshRenderer, Material[]>();
			MeshRenderer[] componentsInChildren = rootNode.GetComponentsInChildren<MeshRenderer>();
			int i = 0;
			for (int num = componentsInChildren.Length; i < num; i++)
			{
				MeshRenderer num2 = componentsInChildren[i];
				int num3 = num2.materials.Length;
				Material[] array = new Material[num3];
				for (int j = 0; j < num3; j++)
				{
					array[j] = num2.materials[j];
				}
				_oldMaterials[num2] = array;
			}
		}

		/// <summary>
		/// Does nothing before PostInit. A null runtime titan shows power 0, hides the pilot and
		/// the completed label, and shows bgOpen.
		/// </summary>
		public void RefreshData()
		{
			if (!_inited)
			{
				return;
			}

			uint power = titan?.power ?? 0;

			// The "n0" format gives whole numbers with culture-specific group separators, for
			// example 12345 as "12,345".
			lblPower.text = power.ToString("n0");

			lblTitanName.text = LocalizationManager.Instance.GetText("tid_collections_name_" + collectionData.id);
			lblNameCentered.text = LocalizationManager.Instance.GetText("tid_collections_name_" + collectionData.id);

			rootNew.gameObject.SetActive(PlayerManager.Instance.player.modifiedCollections.Contains(collectionData.id));
			// Shown only when all pieces are present, the titan is not yet collected, and the
			// collection is in the player's modified list.
			lblTitanCompleted.gameObject.SetActive(titan != null && titan.HasAllPieces() && !titan.collected && PlayerManager.Instance.player.modifiedCollections.Contains(collectionData.id));

			imgClass.sprite = SharedImagesManagerEx.Instance.GetClassIcon(collectionTitan.titanClass);

			// Runs before the block below, so a lblDestroyed activation there overrides what the
			// logic chose.
			_visualizerLogic.RefreshDataPanelsLogic(this);

			bool hasAll = titan != null && titan.HasAllPieces();

			if (hasAll)
			{
				// A defender with nonzero armor reuses the destroyed label as a "busy" notice in
				// white text.
				if (titan.defender && titan.armor != 0)
				{
					lblDestroyed.SetActive(true);
					var text = lblDestroyed.transform.Find("lblDestroyed");
					text.GetComponent<UILocalization>().SetNewTid("tid_busy");
					text.GetComponent<Text>().color = Color.white;
				}

				pilot.gameObject.SetActive(true);

				PlayerPilot myPilot = titan.pilot;
				// Reads titan.pilot without a null check once all pieces are present.
				pilot.Init(myPilot.name, true, myPilot.medals, null);

				lblTitanName.color = colorNormal;

				_visualizerLogic.SetLifeOuter(this);

				StarsTxt.text = titan.titanData.Stars.ToString();
				LevelTxt.text = string.Format(LocalizationManager.Instance.GetText("tid_hangar_pilot_level"), titan.level);
			}
			else
			{
				pilot.gameObject.SetActive(false);
			}

			// bgClosed and bgOpen are mutually exclusive on hasAll.
			bgClosed.gameObject.SetActive(hasAll);
			bgOpen.gameObject.SetActive(!hasAll);
		}

		/// <summary>
		/// Each flag toggles exactly one widget, in parameter order.
		/// </summary>
		public void SetPanelsState(bool lifeProgressBarFlag, bool repairButtonFlag, bool repairProgressBarFlag, bool lblDestroyedFlag, bool speedButtonFlag, bool assembleSpeedUpFlag, bool assembleProgressBarFlag, bool claimAssembledFlag, bool assembleButtonFlag)
		{
			lifeProgressBar.gameObject.SetActive(lifeProgressBarFlag);
			repairButton.gameObject.SetActive(repairButtonFlag);
			repairProgressBar.gameObject.SetActive(repairProgressBarFlag);
			lblDestroyed.SetActive(lblDestroyedFlag);
			speedButton.gameObject.SetActive(speedButtonFlag);
			assembleSpeedUp.gameObject.SetActive(assembleSpeedUpFlag);
			assembleProgressBar.gameObject.SetActive(assembleProgressBarFlag);
			claimAssembled.gameObject.SetActive(claimAssembledFlag);
			assembleButton.gameObject.SetActive(assembleButtonFlag);
		}

		/// <summary>
		/// Spawns a spark only when more than 1 time unit has passed since the last one. For
		/// example, with last = 100, now = 101 gives no spark and now = 102 gives one. The new mark
		/// comes from Utils.GetTimestamp, not from now.
		/// </summary>
		public void ShowSparks(int now)
		{
			if ((float)(now - _lastSparkTs) > 1f)
			{
				_mech.CreateRandomParticle(titanPieceParticle);

				_lastSparkTs = Utils.GetTimestamp();
			}
		}

		public Mech GetMech()
		{
			return _mech;
		}

		public void SetSpeedupBtnString(string data)
		{
			_speeduBtnText.text = data;
		}

		/// <summary>
		/// Must be called before SetSpeedupBtnString, which writes to the stored Text.
		/// </summary>
		public void SetUpSpeedupBtnText(Text text, TextAnchor aligment = TextAnchor.MiddleCenter)
		{
			_speeduBtnText = text;
			_speeduBtnText.alignment = aligment;
		}

		public void SetSpeedupRepairBtnString(string data)
		{
			_speeduBtnRepairText.text = data;
		}

		/// <summary>
		/// Must be called before SetSpeedupRepairBtnString, which writes to the stored Text.
		/// </summary>
		public void SetUpSpeedupRepairBtnText(Text text, TextAnchor aligment = TextAnchor.MiddleCenter)
		{
			_speeduBtnRepairText = text;
			_speeduBtnRepairText.alignment = aligment;
		}

		/// <summary>
		/// The float casts keep the fraction, for example armor 300 of 1200 gives 0.25.
		/// </summary>
		public void SetLife()
		{
			lifeProgressBar.value = (float)titan.armor / (float)titan.stats.armor;
		}

		/// <summary>
		/// Does nothing when the titan has no repair cost.
		/// </summary>
		public void SetRepairCost()
		{
			int[] repairCost = titan.repairCost;
			if (repairCost == null)
			{
				return;
			}
			_visualizerLogic.SetRepairCostButtonValues(this, repairCost);
		}

		public void GrayMesh(bool repairing)
		{
		}

		public void NormalMesh()
		{
		}

		/// <summary>
		/// Remaining seconds are rounded up to minutes, for example 150 s gives 3. At or below the
		/// global free threshold the repair finishes at once. Otherwise a speed-up popup opens with
		/// the end time, repairCost[2] and FinishSpeedUpRepairButCheck as its callback.
		/// </summary>
		public void SpeedupRepairPressed()
		{
			int time = titan.endRepairTs - Utils.GetTimestamp();

			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

			if (Mathf.CeilToInt((float)time / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
			{
				FinishSpeedUpRepair();
			}
			else
			{
				PopupManager.Instance.ShowSpeedUp(SpeedUpType.ASSAMBLE, FinishSpeedUpRepairButCheck, titan.endRepairTs, titan.repairCost[2], null);
			}
		}

		/// <summary>
		/// Sums the speed-ups chosen in the popup, one item time times 60 seconds per item used.
		/// For example, two items with time 5 give 600 seconds. The sum is taken off endRepairTs.
		/// If that reaches now the repair finishes; otherwise only the shortened time is sent.
		/// </summary>
		private void FinishSpeedUpRepairButCheck()
		{
			int num = 0;

			foreach (var val in PopupSpeedUpItems.SPEED_UPS_USED)
			{
				for (int i = 0; i < val.Value; i++)
				{
					num += GameDataManager.Instance.speedUps[val.Key].time * 60;
				}
			}

			titan.endRepairTs -= num;

			if (titan.endRepairTs <= Utils.GetTimestamp())
			{
				FinishSpeedUpRepair();
			}
			else
			{
				CommandManager.Instance.SendTitanSpeedupRepairCommand(titan);
			}
		}

		/// <summary>
		/// Local state first, then the server command, then the UI.
		/// </summary>
		private void FinishSpeedUpRepair()
		{
			titan.SpeedupRepair();
			CommandManager.Instance.SendTitanSpeedupRepairCommand(titan);
			RefreshData();
		}

		/// <summary>
		/// Stores the class before LoadSkeleton, which switches on the field.
		/// </summary>
		public void SetClass(TitanClass tc, bool delay)
		{
			titanClass = tc;
			LoadSkeleton(delay);
		}

		/// <summary>
		/// Builds the mech from a class skeleton prefab instead of a collection model. A delayed
		/// skeleton is placed 1000 units left and moved back by Delay after one second. It is
		/// turned 180 degrees about Y, and _mech is replaced by the skeleton's Mech.
		/// </summary>
		private void LoadSkeleton(bool delay)
		{
			rangedSize = Vector3.one * 120;
			tankSize = Vector3.one * 140;
			supportSize = Vector3.one * 125;

			foreach (Transform child in rootNode)
			{
				Destroy(child.gameObject);
			}

			GameObject original = null;

			switch (titanClass)
			{
				case TitanClass.RANGED:
					original = rangedSkeleton;
					rootNode.transform.localScale = rangedSize;
					titanScale = rangedSize;
					break;
				case TitanClass.TANK:
					original = tankSkeleton;
					rootNode.transform.localScale = tankSize;
					titanScale = tankSize;
					break;
				case TitanClass.SUPPORT:
					original = supportSkeleton;
					rootNode.transform.localScale = supportSize;
					titanScale = supportSize;
					break;
				case TitanClass.HEALER:
					original = supportSkeleton;
					rootNode.transform.localScale = supportSize;
					titanScale = supportSize;
					break;
			}

			var skeleton = ObjectsInstantiator.LoadObject(original);
			skeleton.transform.SetParent(rootNode);

			skeleton.transform.localPosition = delay ? Vector3.left * 1000 : Vector3.zero;

			skeleton.transform.localScale = Vector3.one;
			skeleton.transform.localRotation = Quaternion.Euler(0, 180, 0);
			_mech = skeleton.GetComponent<Mech>();
			_mech.Generate_Mech_Structure(titanClass);

			if (delay)
			{
				StartCoroutine(Delay(skeleton.transform));
			}
		}

		private IEnumerator Delay(Transform t)
		{
			yield return new WaitForSeconds(1f);
			t.localPosition = Vector3.zero;
		}

		/// <summary>
		/// A null part skips the mech update, but the idle animation still starts.
		/// </summary>
		public void SetPiece(TitanArm arm, PlayerTitanPart ptp)
		{
			if (ptp != null)
			{
				_mech.SetPiece(arm, ptp);
			}
			StartCoroutine(StartAnimation());
			if (!_detailed)
			{
				lblPower.text = titan.withPilotPower.ToString("n0");
			}
		}

		/// <summary>
		/// The random 0–1 s wait staggers the idle start between instances; it drives the Animator
		/// on rootNode's first child.
		/// </summary>
		public IEnumerator StartAnimation()
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));
			rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", true);
		}

		public void StopAnimation()
		{
			rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", false);
		}

		public void Clicked()
		{
			_controller.TitanPanelPressed(gameObject);
		}
		/// <summary>
		/// Ignored while the repair button is hidden. repairCost[0] and [1] are the two resource
		/// amounts checked and spent. A shortage shows a popup with this method as retry. A titan
		/// at zero armor starts a timed repair; otherwise it is repaired at once. The player is
		/// saved last.
		/// </summary>
		public void RepairPressed()
		{
			if (!repairButton.gameObject.activeSelf)
			{
				return;
			}

			int hardResAvailable;
			int softResAvailable;
			int otherResAvailable;

			if (!PlayerManager.Instance.player.ResourcesAvailable(titan.repairCost[0], titan.repairCost[1], 0, out hardResAvailable, out softResAvailable, out otherResAvailable))
			{
				PopupManager.Instance.ShowPopupNoResources(hardResAvailable, softResAvailable, RepairPressed, null);
				SoundManager.instance.PlayClick(ButtonClicks.ERROR);
				return;
			}
			Utils.CreateResourcesParticles(titan.repairCost[0], titan.repairCost[1], 0, repairButton.gameObject);
			PlayerManager.Instance.player.RemoveResources(titan.repairCost[0], titan.repairCost[1], 0, "titan_" + titan.uid, "repair");

			MegaManager.Instance.UpdateTopBar();

			if (titan.armor == 0)
			{
				titan.StartRepairing();
			}
			else
			{
				titan.ImmediateRepair();
			}
			RefreshData();

			SoundManager.instance.playSound(Sounds.SID_REPAIR);

			PlayerManager.Instance.player.SaveData();
		}
		/// <summary>
		/// Same flow as SpeedupRepairPressed but on titan.collect, with cost[3] in the popup.
		/// </summary>
		public void SpeedupAssemblePressed()
		{
			int time = titan.collect - Utils.GetTimestamp();

			if (Mathf.CeilToInt((float)time / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
			{
				FinishSpeedUpAssemble();
			}
			else
			{
				PopupManager.Instance.ShowSpeedUp(SpeedUpType.ASSAMBLE, FinishSpeedUpAssembleButCheck, titan.collect, titan.cost[3], null);
			}
		}
		/// <summary>
		/// Shortens titan.collect by the speed-ups used, as in the repair variant; the assembled
		/// sound plays in both branches.
		/// </summary>
		private void FinishSpeedUpAssembleButCheck()
		{
			int num = 0;

			foreach (var val in PopupSpeedUpItems.SPEED_UPS_USED)
			{
				for (int i = 0; i < val.Value; i++)
				{
					num += GameDataManager.Instance.speedUps[val.Key].time * 60;
				}
			}

			titan.collect -= num;

			if (titan.collect <= Utils.GetTimestamp())
			{
				FinishSpeedUpAssemble();
			}
			else
			{
				CommandManager.Instance.SendCollectionSpeedupCommand(titan);
			}
			SoundManager.instance.playSound(Sounds.SID_TITAN_ASSEMBLED);
		}
		private void FinishSpeedUpAssemble()
		{
			titan.SpeedupAssembler();
			CommandManager.Instance.SendCollectionSpeedupCommand(titan);
			RefreshData();
			SoundManager.instance.playSound(Sounds.SID_TITAN_ASSEMBLED);
		}

		/// <summary>
		/// The class must be in the player's allowed classes. CalculateCost has to run before
		/// cost[1] and cost[2] are read. The resources are removed only after assembly starts and
		/// the command is sent.
		/// </summary>
		public void AssembleButtonPressed()
		{
			if (!PlayerManager.Instance.player.allowedClasses.Contains(titan.titanClass))
			{
				PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_titan_class_not_allowed"), LocalizationManager.Instance.GetText("tid_assembler_not_allowed_" + titan.titanClass.ToString().ToLower()), null);
				return;
			}

			titan.CalculateCost();
			int hardResAvailable;
			int softResAvailable;
			int otherResAvailable;
	
			if (!PlayerManager.Instance.player.ResourcesAvailable(titan.cost[1], titan.cost[2], 0, out hardResAvailable, out softResAvailable, out otherResAvailable))
			{
				PopupManager.Instance.ShowPopupNoResources(hardResAvailable, softResAvailable, AssembleButtonPressed, null);
				SoundManager.instance.PlayClick(ButtonClicks.ERROR);
				return;
			}

			SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSEMBLE);
	
			titan.StartAssembling();
			AnalyticsManager.Instance.Assemble(titan);
	
			CommandManager.Instance.SendCollectionStartCommand(titan);
			RefreshData();
			
			// The speed-up tutorial starts only if it was not seen before, the player has at least
			// two completed titans and some speedUps[2], and the remaining minutes exceed twice
			// the free threshold (threshold 5 needs more than 10). The button is renamed so the
			// tutorial can find it.
			if (!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.SPEEDUPS.ToString().ToLower()))
			{
				if (PlayerManager.Instance.player.completedTitans.Count >= 2 && PlayerManager.Instance.player.speedUps[2] > 0)
				{
					var time = titan.collect - Utils.GetTimestamp();
					if (Mathf.CeilToInt((float)time / 60f) > GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt*2)
					{
						assembleSpeedUp.gameObject.name = "tut_speedup_assemble_button";
						TutorialManager.instance.StartContextTutorial(ContextTutorials.SPEEDUPS);
					}
				}
			}

			PlayerManager.Instance.player.RemoveResources(titan.cost[1], titan.cost[2], 0, "collection_" + titan.uid + "_" + titan.withPilotPower, "assemble");

			MegaManager.Instance.UpdateTopBar();
		}

		/// <summary>
		/// Claims locally, then sends the command. While a tutorial is active it returns home, then
		/// refreshes bars and data, saves, and plays the claim animation.
		/// </summary>
		public void ClaiMAssemblePressed()
		{
			SoundManager.instance.playSound(Sounds.SID_FUSION);
			titan.ClaimAssembled();
			CommandManager.Instance.SendCollectionClaimCommand(titan);
			if (TutorialManager.instance.active)
			{
				_controller.HomePressed();
			}
			MainMenuController.Instance.RefreshBars();
			RefreshData();
			PlayerManager.Instance.player.SaveData();
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
			DoClaimAnimation();
		}

		/// <summary>
		/// Resets the Animator speed to 1 before the victory trigger. The effect is parented under
		/// assembledParticlesTr and destroyed after 4 seconds.
		/// </summary>
		private void DoClaimAnimation()
		{
			var animator = rootNode.GetChild(0).GetComponent<Animator>();
			animator.speed = 1f;
			animator.SetTrigger("IsVictory");
			var go = ObjectsInstantiator.LoadObject(SharedEffectsManager.Instance.titanAssembledFx);
			Transform fx = go.transform;
			fx.SetParent(assembledParticlesTr);
			fx.localPosition = Vector3.zero;
			fx.localScale = Vector3.one;
			Destroy(go, 4f);
		}

		public void PilotPressed()
		{
			_visualizerLogic.PilotPressedOuter(this, _controller);
		}

		/// <summary>
		/// use a tut ids to now mess up other context tuts
		/// </summary>
		public void PrepareForMiniTutorial()
		{
			name = "TutorialHangarTitanVisualizer";
			assembleButton.name = "TutorialAssembleButton";
			assembleSpeedUp.name = "TutorialSpeedupAssembleButton";
			claimAssembled.name = "TutorialClaimAssembleButton";
		}

		public void SetOnSwitchCallback(Action<ITitanVisualizable, int> onSwitch) {}
		
		public bool IsInCommonHangar()
		{
			return isInCommonHangar;
		}
		public void SetIsInCommonHangar(bool isInCommonHangar)
		{
			this.isInCommonHangar = isInCommonHangar;
		}
		public int GetIndex()
		{
			return _index;
		}
		public void SetIndex(int i)
		{
			_index = i;
		}

		public void SetLoadTag(string loadTag)
		{
			_loadTag = loadTag;
		}

		public TitanCollectionData GetCollectionData()
		{
			return collectionData;
		}

		public Titan GetTitan()
		{
			return titan;
		}
		/// <summary>
		/// Uses the same check as PostInit and needs _transform from PreInit.
		/// </summary>
		public bool IsInViewport()
		{
			return MathHelper.IsInViewport(_transform.position);
		}
		public GameObject GetGameObject()
		{
			return gameObject;
		}

		/// <summary>
		/// Returns null until PreInit has cached the transform.
		/// </summary>
		public Transform GetTransform()
		{
			return _transform;
		}
	}
