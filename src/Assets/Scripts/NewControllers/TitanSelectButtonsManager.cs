/*
 * Drives how the player places titans at the start of a battle. prepareTitansToDeploy moves each
 * titan 100 units back and queues it. initTitanButtons binds up to five UI buttons to titans that
 * have pilots and then selects the first one with armor. Selecting a titan through deployThisTitan
 * arms deployingTitan, and LateUpdate turns a one-finger tap into a raycast. UpdateTouch resolves
 * the tapped tile, and Deploy checks it, drops the titan with an iTween move, then finishTitanDrop
 * and waitToUnblockTitan finish the landing. When the deployed count reaches the mode's maximum,
 * the titans still queued are removed from the grid list and destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TitanSelectButtonsManager : MonoBehaviour
{
	#region Singleton
	public static TitanSelectButtonsManager instance;
	#endregion

	#region Sprites
	[Header("Sprites")]
	public Sprite titanTankImage;
	public Sprite titanRangeImage;
	public Sprite titanSupportImage;
	#endregion

	#region RectTransform
	[Header("RectTransform")]
	public RectTransform skillsPanel;
	#endregion

	#region Prefabs
	[Header("Prefabs")]
	public GameObject titansInvalidDestinationPanelPrefab;
	#endregion

	#region Bool
	[SerializeField]
	private int _maxTitans = 1;

	[Header("Bool")]
	public bool skillPanelShown;
	public bool firstTitanDeployed;
	/// <summary>
	/// Gate for LateUpdate; set by deployThisTitan and cleared after a successful drop.
	/// </summary>
	public bool deployingTitan;
	#endregion

	#region GameObjects
	[Header("GameObject")]
	public GameObject[] buttonsTitans;
	public GameObject[] buttonsSkills;
	public GameObject titansPanelSelected;
	#endregion

	#region BattleObject
	[Header("BattleObject")]
	private BattleObject _currentTitanToDeploy;
	/// <summary>
	/// Titans not yet dropped; Deploy removes each one as it lands.
	/// </summary>
	private List<BattleObject> _titansToDeploy;
	#endregion

	#region Structs
	// The struct titans
	public struct TitanAndHisButton
	{
		public int ID;
		public GameObject titanObject;
		public GameObject button;
	}
	#endregion

	#region Integers

	[Header("Integers")]
	private int _titansDeployed;
	#endregion

	#region Vector2
	[Header("Vector2")]
	public GameObject panelInfotoShow;
	/// <summary>
	/// When nonzero, a tap blocked by a layer-14 hit can still deploy at this tile if it lands near
	/// it; Vector2.zero means none, so tile (0,0) can't be used this way.
	/// </summary>
	public Vector2 dontBlockThisPosition = Vector2.zero;
	#endregion

	#region List Generic Types
	[Header("List Generic Types")]
	private List<TitanAndHisButton> _currentButtonsAndTitans;
	private List<GameObject> _phantoms;
	#endregion

	private void OnDestroy()
	{
		titanTankImage = null;
		titanRangeImage = null;
		titanSupportImage = null;
		skillsPanel = null;
		titansInvalidDestinationPanelPrefab = null;
		titansPanelSelected = null;
		_currentTitanToDeploy = null;
		CleanUpUtils.CleanUp(ref buttonsTitans);
		CleanUpUtils.CleanUp(ref buttonsSkills);
		CleanUpUtils.CleanUp(ref _phantoms);
		CleanUpUtils.CleanUp(ref _titansToDeploy);
		CleanUpUtils.CleanUpSimple(ref _currentButtonsAndTitans);
		if (instance == this)
		{
			instance = null;
		}
	}

	void Awake ()
	{
		// The lists are created here, so the other methods rely on Awake having run.
		instance = this;
		_currentButtonsAndTitans = new List<TitanAndHisButton>();
		_titansToDeploy = new List<BattleObject>();
		_phantoms = new List<GameObject>();
	}

	public void hidePanelSkills()
	{
		this.skillsPanel.gameObject.SetActive(false);
	}


	public void initPanelSkills()
	{
		this.skillsPanel.gameObject.SetActive(true);
	}
	public void prepareTitansToDeploy()
	{
		foreach (BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			if (titan != null && titan.obj != null)
			{

				// Move the titan out of the way until it is deployed
				titan.transform.position = titan.transform.position + (Vector3.back * 100);

				_titansToDeploy.Add(titan);
			}
		}
	}

	/// <summary>
	/// Places nothing; it only arms the next valid tap to drop this titan.
	/// </summary>
	public void deployThisTitan(BattleObject titan)
	{
		EffectsManager.instance.turnOnOffFlashingLastLeftSlot(true);
		deployingTitan = true;
		_currentTitanToDeploy = titan;
	}

	/// <summary>
	/// Skips the touch path, but Deploy still checks the tile and may reject it.
	/// </summary>
	public void ForceDeployTitan(BattleObject titan, int x, int z)
	{
		deployThisTitan(titan);
		Deploy(x, z);
	}

	public void StartInitTitansButtons(float delay = 0.1f)
	{
		StartCoroutine(initTitanButtons(delay));
	}
	/// <summary>
	/// i counts every non-null titan, even skipped ones, so a button slot matches the titan's
	/// position in the grid list. Example: A with a pilot, B without, C with a pilot gives A slot
	/// 0, C slot 2, and slot 1 left as it was. Titans from position 5 on get no button, and titans
	/// already bound are not bound twice.
	/// </summary>
	public IEnumerator initTitanButtons(float delay = 0.1f)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		int i = 0;

		Debug.LogFormat("<color=cyan>Cuantos hay? {0}</color>", ObjectCreationManager.ALL_TITANS_ON_GRID.Count);
		foreach (BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			if (titan == null || titan.obj == null)
			{
				continue;
			}

			var alreadyAdded = false;
			for (var p = 0; p < this._currentButtonsAndTitans.Count; p++)
			{
				if (titan.obj == this._currentButtonsAndTitans[p].titanObject)
				{
					alreadyAdded = true;
					break;
				}
			}

			if (i < 5 && !alreadyAdded &&
				titan.titansPilotComponent.myPilot != null)
			{
				var newButton = new TitanAndHisButton();		
				buttonsTitans[i].gameObject.SetActive(true);
				newButton.ID = i;
				newButton.titanObject = titan.obj;
				newButton.button = buttonsTitans[i];

				var titanButtonInvo = newButton.button.GetComponent<UITitanButton>();
				titanButtonInvo.myTitan = titan.obj;
				titanButtonInvo.myTitanStatsControl = titan.statsControl;

				titan.moveAndSelectComponent.myTitanButton = titanButtonInvo;

				_currentButtonsAndTitans.Add(newButton);

				titanButtonInvo.myTitanStatsControl.armorSliderFromMyButton = titanButtonInvo.armorSlider;

				titanButtonInvo.titanImage.sprite = GenericSingleton<CachingLoader>.Instance.LoadPhotoSprite(titan.objectId.titanClass, false);
				titanButtonInvo.titanImage.SetNativeSize();
				// A titan with no armor is shown gray with the X, and the first of the three named
				// child buttons found is made non-interactable.
				if (titanButtonInvo.myTitanStatsControl.getCurrentArmor() <= 0)
				{
					titanButtonInvo.titanImage.color = Color.gray;
					titanButtonInvo.xImageObj.SetActive(true);

					var titanButtonOne = titanButtonInvo.transform.Find("titan_button_01");
					var titanButtonTwo = titanButtonInvo.transform.Find("titan_button_02");
					var titanButtonTre = titanButtonInvo.transform.Find("titan_button_03");


					if (titanButtonOne)
						titanButtonOne.GetComponent<Button>().interactable = false;
					else if (titanButtonTwo)
						titanButtonTwo.GetComponent<Button>().interactable = false;
					else if (titanButtonTre)
						titanButtonTre.GetComponent<Button>().interactable = false;
				}
                    
                    
				titanButtonInvo.armorSlider.value = (titanButtonInvo.myTitanStatsControl.getCurrentArmor() / titanButtonInvo.myTitanStatsControl.armor);
				titanButtonInvo.pilotImage.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(titan.titansPilotComponent.myPilot.name);
				titanButtonInvo.pilotFrame.color = GameDataManager.Instance.pilots[titan.titansPilotComponent.myPilot.name].GetPilotLevelColor();
				titanButtonInvo.init(titan.objectId.titanClass);
			}

			i++;
		}
		// Selection happens after binding, and auto battle starts only after both.
		instance.SetSelectedFirstTitanButton();
		if (GlobalVariables.AUTOBATTLE)
		{
			StartCoroutine(MegaManagerBattle.instance.AutoBattle());
		}
	}

	// SET TITAN BUTTON SELECTED CHECK FOR ARMOR
	public void SetSelectedFirstTitanButton()
	{
		// Only the first three bound entries are checked; the first one with armor above zero is
		// clicked, and if none has armor nothing is selected.
		if (_currentButtonsAndTitans != null && _currentButtonsAndTitans.Count > 0)
		{
			if (_currentButtonsAndTitans[0].titanObject.GetComponent<StatsControl>().getCurrentArmor() > 0)
			{
				_currentButtonsAndTitans[0].button.GetComponent<UITitanButton>().OnClick();
			}
			else
			{
				if (_currentButtonsAndTitans.Count >1)
				{
					if (_currentButtonsAndTitans[1].titanObject.GetComponent<StatsControl>().getCurrentArmor() > 0)
					{
						_currentButtonsAndTitans[1].button.GetComponent<UITitanButton>().OnClick();
					}
					else if (_currentButtonsAndTitans.Count > 2)
					{
						if (_currentButtonsAndTitans[2].titanObject.GetComponent<StatsControl>().getCurrentArmor() > 0)
						{
							_currentButtonsAndTitans[2].button.GetComponent<UITitanButton>().OnClick();
						}
					}
				}
			}
		}
		
	}

	/// <summary>
	/// Runs the same two tile checks that Deploy uses before dropping: the grid accepts the titan
	/// and the tile is in the last left slot.
	/// </summary>
	public bool CanDeploy(int x, int z)
	{
		var stats = _currentTitanToDeploy.statsControl;
		return GridControl.instance.registerMeOnGrid(_currentTitanToDeploy.objectId.myID, _currentTitanToDeploy.obj, x, z, true, stats) && Tools.CheckIfTileBelongsToLastLeftSlot(x,z);
	}

	private void Deploy(int x, int z)
	{
		if ( MegaManagerBattle.instance.isPvP )
		{
			this._maxTitans = GameDataManager.Instance.pvpStartData[ GlobalVariables.PvP.LEVEL ].maxTitans;
		} else if ( MegaManagerBattle.instance.isPveEvent )
		{
			this._maxTitans = 1;
		} else 
		{
			this._maxTitans = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].maxTitans;
		}
		StatsControl stats = _currentTitanToDeploy.statsControl;

		// If on tutorial can deploy 3 titans
		if (TutorialManager.instance.active)
		{
			_maxTitans = 3;
		}

		// First check if the unit can be placed here (does not collide)
		if (GridControl.instance.registerMeOnGrid(_currentTitanToDeploy.objectId.myID, _currentTitanToDeploy.obj, x, z, true, stats))
		{
			// Then check if the titan is deployed in the last left slot (available space)
			ObjectID objectID = _currentTitanToDeploy.objectId;
			if (Tools.CheckIfTileBelongsToLastLeftSlot(x, z))
			{
				switch (objectID.myID)
				{
					case 5:
						SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_DROP);
						break;
					case 11:
						SoundManager.instance.playSound(Sounds.SID_TITAN_RANGED_DROP);
						break;
					case 12:
						SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_DROP);
						break;
				}

				stats.inDropAction = true;
				// After the check call with true, this call with false registers the titan on the
				// tile.
				GridControl.instance.registerMeOnGrid(_currentTitanToDeploy.objectId.myID, _currentTitanToDeploy.obj, x, z, false, stats);

				// Remove this titan from the titans to deploy
				_titansToDeploy.Remove(_currentTitanToDeploy);

				// Set on every outcome, including rejected tiles, so LateUpdate ignores taps until
				// this flag is cleared elsewhere.
				GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
				deployingTitan = false;

				// Annother titan deployed
				_titansDeployed++;
				EffectsManager.instance.turnOnOffFlashingLastLeftSlot(false);
				PlayModeUIControl.instance.firstUnitDeployed = true;

				// Place the titan above its target tile
				_currentTitanToDeploy.transform.position = new Vector3(x, 10, z);

				_currentTitanToDeploy.moveAndSelectComponent.SetLookAtForTitans();

				// The button clicked last is taken as this titan's button.
				_currentTitanToDeploy.titansPilotComponent.myTitanButton = UITitanButton.CURRENT_CLICKED_TITAN_BUTTON;

				switch (_currentTitanToDeploy.objectId.myID)
				{
					case 5:
						_currentTitanToDeploy.obj.GetComponent<TitanTankAnimationControl>().playAnimation(8, 1.0f);
					break;
					case 11:
						_currentTitanToDeploy.obj.GetComponent<TitanRangedAnimationControl>().playAnimation(6, 1.0f);
					break;
					case 12:
						_currentTitanToDeploy.obj.GetComponent<TitanSupportAnimationControl>().playAnimation(8, 1.0f);
					break;
				}

				// Block the titan till the animation ends
				objectID.blocked = true;

				// If paused, create a ghost for better unit position visualization
				if (GlobalVariables.PAUSE)
					_phantoms.Add(CreatePhantom(_currentTitanToDeploy.obj, x, z));

				// LERP!
				object[] stats1 = new object[3] { stats, UITitanButton.CURRENT_CLICKED_TITAN_BUTTON, _currentTitanToDeploy.obj };
				// Falls from y 10 to 0 over 0.15 s, and then iTween calls finishTitanDrop on this
				// component by name.
				iTween.MoveTo(_currentTitanToDeploy.obj,
				iTween.Hash("time", .15f, "position", new Vector3(x, 0, z), "easetype",
				iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "finishTitanDrop",
				"oncompleteparams", stats1));

				// Check if titans to deploy are over and remove the titan buttons
				if (!TutorialManager.instance.active && _titansDeployed >= _maxTitans)
				{
					foreach (BattleObject titan in _titansToDeploy)
					{
						ObjectCreationManager.ALL_TITANS_ON_GRID.Remove(titan);

						foreach (TitanAndHisButton titanAndHisButton in _currentButtonsAndTitans)
						{
							if (titanAndHisButton.titanObject == titan.obj)
							{
								titanAndHisButton.button.SetActive(false);
							}
						}

						Destroy(titan.obj);
					}
					_titansToDeploy = new List<BattleObject>();
				}
			}
			else
			{
				GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
			}
		}
		else
		{
			GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
		}
	}

	/// <summary>
	/// Clones the titan at the tile and swaps every material for the invisibility material, except
	/// on meshes with the Unlit/Transparent shader and the shield and range-plane clones.
	/// </summary>
	private GameObject CreatePhantom(GameObject prefab, int x, int z)
	{
		GameObject phantomObject = ObjectsInstantiator.LoadObject(prefab, new Vector3(x, 0, z), prefab.transform.rotation);
		MeshRenderer[] meshes = phantomObject.transform.GetComponentsInChildren<MeshRenderer>();

		foreach (MeshRenderer mesh in meshes)
		{
			if (mesh.material.shader.name == "Unlit/Transparent")
			{
				continue;
			}
			if (mesh.gameObject.name == "Tank_Skill_Shield(Clone)")
			{
				continue;
			}
			if (mesh.gameObject.name == "RangePlane(Clone)")
			{
				continue;
			}
			Material[] materials = new Material[mesh.materials.Length];
			for (int i = 0; i < mesh.materials.Length; i++)
			{
				materials[i] = EffectsManager.instance.invisibilityMaterial;
			}
			mesh.materials = materials;
		}

		return phantomObject;
	}

	public void DestroyPhaotoms()
	{
		foreach (GameObject phantom in _phantoms)
		{
			Destroy(phantom);
		}
		// A new list replaces the old one, which may still hold references to destroyed objects.
		_phantoms = new List<GameObject>();
	}


	// To sort the raycast hits compare function
	public static int CompareHits(RaycastHit a, RaycastHit b)
	{
		if (a.collider.gameObject.layer == 14 && b.collider.gameObject.layer == 14)
			return 0;

		if (a.collider.gameObject.layer == 14)
			return -1;

		if (b.collider.gameObject.layer == 14)
			return 1;

		return 0;
	}

	private bool CheckIfWasOnBlockTouch(List<RaycastHit> hitsSorted)
	{
		foreach (RaycastHit hit in hitsSorted)
		{
			if (hit.collider.gameObject.layer == 14)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Ignores multi-touch, an open pause popup, an open info popup and a finished game.
	/// </summary>
	private void UpdateTouch(Vector2 pos, bool ommitBlock = false)
	{
		if (Input.touchCount >= 2)
		{
			return;
		}

		if (UIManager.instance.pausePopupRectTransform.gameObject.activeInHierarchy)
		{
			return;
		}

		if (InfoBattlePanelManager.INFO_POPUP_ON)
		{
			return;
		}

		if (GlobalVariables.GAME_FINISHED)
		{
			return;
		}

		Ray touchRay = CameraManager.Instance.sceneCamera.ScreenPointToRay(pos);
		RaycastHit[] hits = Physics.RaycastAll(touchRay, 100);

		var hitsSorted = new List<RaycastHit>();

		foreach (RaycastHit hit in hits)
		{
			hitsSorted.Add(hit);
		}

		hitsSorted.Sort(CompareHits);

		// If any hit is on layer 14, the loop returns on its first pass, allowing only the
		// dontBlockThisPosition case. Otherwise each layer-9 hit deploys at its rounded point, so
		// (3.4, 0, 6.6) becomes tile (3, 7).
		foreach (RaycastHit hit in hitsSorted)
		{
			if (CheckIfWasOnBlockTouch(hitsSorted))
			{
				if (dontBlockThisPosition != Vector2.zero)
				{
					// Casts the same ray again and uses only the first layer-9 hit.
					RaycastHit[] hits2 = Physics.RaycastAll(touchRay, 100);
					foreach (RaycastHit hitw in hits2)
					{
						if (hitw.collider.gameObject.layer == 9)
						{
							if (Tools.CheckIfTouchAroundVector2(dontBlockThisPosition, hitw.point))
							{
								Deploy(Mathf.RoundToInt(dontBlockThisPosition.x), Mathf.RoundToInt(dontBlockThisPosition.y));
								dontBlockThisPosition = Vector2.zero;
								dontBlockThisPosition = Vector2.zero;
								MoveTargetControl.instance.dontBlockThisPosition = Vector2.zero;

								// A deploy through this path advances the tutorial step.
								if (TutorialManager.instance.active || TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT)
								{
									TutorialManager.instance.GoToNextStep();
								}
							}
							break;
						}
					}
				}
				return;
			}
			else if (hit.collider.gameObject.layer == 9)
			{
				int x = Mathf.RoundToInt(hit.point.x);
				int z = Mathf.RoundToInt(hit.point.z);
				Deploy(x, z);
			}
		}
	}

	// PLAYING GAME
	void LateUpdate()
	{
		// If there is no titan to deploy out of break, return
		if (!deployingTitan)
		{
			return;
		}

		// If the tap is ignored
		if (GlobalVariables.IGNORE_NEXT_TAP_ON_GRID)
		{
			return;
		}

		if (ChatManager.Instance.chatController.opened)
		{
			return;
		}

		// Handle a single-finger tap that did not drag the camera
		if (Input.touchCount == 1)
		{
			// A finger lift counts as a tap only if the camera moved 22 or less, so camera drags
			// don't deploy.
			if (Input.GetTouch(0).phase == TouchPhase.Ended && Mathf.Abs(CameraControl.DELTA_MOVE) <= 22)
			{
				Vector2 newPosition = Input.GetTouch(0).position;
				UpdateTouch(newPosition);
			}
		}
	}

	// ON FINISH DROP TITAN
	private void finishTitanDrop(object stats)
	{
		// Set the statscontrol in drop action to false
		((stats as object[])[0] as StatsControl).inDropAction = false;

		// Set the titan button to deployed
		((stats as object[])[1] as UITitanButton).titanDeployed = true;

		// Send fake mouse up
		((stats as object[])[2] as GameObject).SendMessage("OnMouseUp");

		// Update the back and retreat buttons, except on first plays of the early levels
		if ( !MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent )
		{
			if (GlobalVariables.ruinLevelGenerationData.levelId == 1 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(1))
			{

			}
			else if (GlobalVariables.ruinLevelGenerationData.levelId == 2 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(2))
			{

			}
			else if (GlobalVariables.ruinLevelGenerationData.levelId == 3 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(3))
			{

			}
			else if (GlobalVariables.ruinLevelGenerationData.levelId == 4 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(4))
			{

			}
			else if (GlobalVariables.ruinLevelGenerationData.levelId == 5 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(5))
			{

			}
			else
				MegaManagerBattle.instance.TurnOnOffBackretreatButtons(false, true);
		}
		else
			MegaManagerBattle.instance.TurnOnOffBackretreatButtons(false, true);

		// Wait till the animation ends to release the locked state
		StartCoroutine(waitToUnblockTitan((stats as object[])[2] as GameObject));

		// Spawn the dust fall effect and shake the camera
		ObjectsInstantiator.LoadObject(EffectsManager.instance.dustFallFxPrefab, ((stats as object[])[2] as GameObject).transform.position, EffectsManager.instance.dustFallFxPrefab.transform.rotation);
		// The dust effect and camera shake mark the landing at the titan's final position.
		CameraControl.instance.Shake(0.006f, 0.1f, true);
	}

	/// <summary>
	/// Counts finished unblock waits; the deployment tutorial check runs only when it equals 1.
	/// </summary>
	private int mucha;
	IEnumerator waitToUnblockTitan(GameObject titan)
	{
		// The titan stays blocked for this half second so the drop animation can finish.
		yield return new WaitForSeconds(0.5f);
        
        mucha ++;

		firstTitanDeployed = true;
		if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent)
		{
            // The pilot bubble appears only on PvE levels above 4.
            if (GlobalVariables.ruinLevelGenerationData.levelId > 4)
            {
				PilotBubbleControl.instance.initBubble(titan.GetComponent<TitansPilotComponent>().myPilot.name, titan.gameObject);
            }
			
          
		}
		titan.GetComponent<ObjectID>().blocked = false;
		titan.GetComponent<TitansPilotComponent>().InitSmallSkillIcons();
		if (panelInfotoShow != null)
		{
			InfoBattlePanelManager.instance.hideShowPanel(panelInfotoShow, true);
		}
		panelInfotoShow = null;
        
        // This tutorial starts only after the first finished drop, with at least two selected
        // titans, if the player has not seen it and the titan's class matches the first selected
        // one. It resets the move flags and firstTitanDeployed and removes queued actions for
        // every titan.
        if(GlobalVariables.SELECTED_TITANS.Length >= 2 && mucha==1)
        {
            if(!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.TITAN_DEPLOYMENT.ToString().ToLower())
            && titan.GetComponent<ObjectID>().titanClass == GlobalVariables.SELECTED_TITANS[0])
            {
                UIManager.instance.canvas.SetActive(true);
                TutorialManager.instance.StartContextTutorial(ContextTutorials.TITAN_DEPLOYMENT);
                MoveTargetControl.instance.someoneMoved = false;
                MoveTargetControl.instance.someoneMoved2 = false;
                MoveTargetControl.instance.turretAttacked = false;
                MoveTargetControl.instance.turretAttacked2 = false;
                firstTitanDeployed = false;
                foreach (BattleObject titanbo in ObjectCreationManager.ALL_TITANS_ON_GRID)
                {
                    TaskManager.instance.removeActionsForThisTitan(titanbo.obj, null);
                }
            }
        }
	}

	public void DeployAllTitans()
	{
	}
}
