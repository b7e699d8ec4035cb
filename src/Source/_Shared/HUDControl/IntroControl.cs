/*
 * Plays the opening camera pass over the enemy defenses before a battle. initIntro places this
 * object's camera at the far slot and, after a 0.6 second coroutine delay, LateUpdate moves it
 * back toward the saved start position. Along the way, each defense that comes on screen plays its
 * intro animation once. When the camera arrives, or the player taps, onComplete restores defense
 * shaders, the main camera and the pause button, shows any panel left by InfoBattlePanelManager,
 * and destroys this component. On boss levels, a speech is shown first and the pass waits until a
 * tap closes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

public class IntroControl : MonoBehaviour
{
	public static IntroControl instance;
	
	public Action callWhenFinishedForTutorial;
	public bool active = false;
	public GameObject pauseButton;
	
	/// <summary>
	/// Set by the wait coroutine or initIntroNoWait, and LateUpdate only moves the camera while it
	/// is true.
	/// </summary>
	bool _initIntro;
	Vector3 _initialPosition;
	List<GameObject> _defensesPlayedIntroAnim;
	/// <summary>
	/// _defensesPlayedIntroAnim holds the defense objects that have already played their intro
	/// animation, so each one plays it only once per pass.
	/// </summary>
	List<GameObject> _peaopleRunning;
	bool _initialPositionSet = false;
	bool _isBoss;
	bool _waitForTapBecaouseBoosbsAreTalkinggg = false;
	
	public bool introFinished;
	/// <summary>
	/// If set when the intro completes, onComplete shows this panel through
	/// InfoBattlePanelManager.hideShowPanel.
	/// </summary>
	public GameObject panelToShowOnFinish;

	/// <summary>
	/// LateUpdate ignores the ending touch while this is set, and resets it at the end of each
	/// intro frame, so it suppresses a single tap.
	/// </summary>
	public bool skipNextTouch = false;

	float stopForSomeTime;
	
	#region Cleanup
	
	void OnDestroy()
	{
		this.callWhenFinishedForTutorial = null;
		this.pauseButton = null;
		CleanUpUtils.CleanUp(ref _defensesPlayedIntroAnim);
		CleanUpUtils.CleanUp(ref _peaopleRunning);
		
		if (IntroControl.instance == this)
		{
			IntroControl.instance = null;
		}
	}
	
	#endregion
	
	void Awake()
	{	
		instance = this;
    }

	/// <summary>
	/// Does nothing during the main tutorial. Otherwise it turns off the player camera controls and
	/// copies the main camera's view onto this object's camera at the last right slot's depth.
	/// </summary>
	public void setTheCameraPositionToDoors()
	{
		if(TutorialManager.instance.active)
			return; //no need for intro cutscenes during tut		
		
		Camera.main.gameObject.GetComponent<CameraControl>().enabled = false;		
		// The start position is captured only on the first call, so a later call from initIntro
		// after before-intro panels keeps the original camera position as the return target.
		if(!_initialPositionSet)
			_initialPosition = Camera.main.transform.position;
		_initialPositionSet = true;
		
		Transform lastSlot = Tools.GetLastRightSlot();
		transform.position = new Vector3(Camera.main.transform.position.x,Camera.main.transform.position.y,lastSlot.transform.position.z);
		transform.rotation = Camera.main.transform.rotation;
		this.GetComponent<Camera>().fieldOfView = Camera.main.fieldOfView;
	}
	
	/// <summary>
	/// Switches defense materials to the mobile diffuse shader, except ids 7 and 8 and shield
	/// meshes, and disables id 15's laser wall for a long period until onComplete.
	/// </summary>
	public void initDefesnesIntro()
	{
		_defensesPlayedIntroAnim = new List<GameObject>();	    

		//force all defenses to break the shaders
		foreach(BattleObject defense in ObjectCreationManager.ALL_DEFENSES)
		{
			if(defense.objectId.myID == 7) //for now this one has no intro
				continue;
			
			if(defense.objectId.myID != 8)
			{
				MeshRenderer[] meshes = defense.obj.GetComponentsInChildren<MeshRenderer>();
				foreach(MeshRenderer mesh in meshes)
				{
					if(mesh.gameObject.name.Contains("Tank_Skill_Shield"))
						continue;
					mesh.material.shader = EffectsManager.instance.mobileDiffuseShader;
				}

				if(defense.objectId.myID == 15)
                    defense.obj.SendMessage("disableLaserWallForSeconds", 777F);
            }
		}
	}
	
	/// <summary>
	/// Returns without starting the intro under autobattle or the main tutorial, so introFinished
	/// stays false in those cases.
	/// </summary>
	public void initIntro()
	{
		if(GlobalVariables.AUTOBATTLE || TutorialManager.instance.active)
			return;
		
		pauseButton.SetActive(false);
		active = true;
		
		setTheCameraPositionToDoors();

        _isBoss = !MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent && GlobalVariables.ruinLevelGenerationData.isBoss;
		if(_isBoss)
		{
			//load speach for boosss
			BoobsSpeachControl.instance.Init(GlobalVariables.ruinLevelGenerationData.bossId,false);
			_waitForTapBecaouseBoosbsAreTalkinggg = true;
		}

		// Starts the 0.6 second delay before LateUpdate begins moving the camera.
		StartCoroutine("wait");
		if(GlobalVariables.PvP.PVP_MODE != PvPMode.CHECK_DEFENSES && GlobalVariables.PvP.PVP_MODE != PvPMode.CHECK_DEFENSES_ALLIANCE)
			UIManager.instance.canvas.SetActive(true);			
	}
	
	IEnumerator wait()
	{
		yield return new WaitForSeconds(.6f);		
		_initIntro = true;
	}
	
	
	/// <summary>
	/// Does the same setup as initDefesnesIntro plus the camera placement, then starts the camera
	/// move at once without the delay. It always overwrites the start position.
	/// </summary>
	void initIntroNoWait()
	{
		_defensesPlayedIntroAnim = new List<GameObject>();	    

		//force all defenses to break the shaders
		foreach(BattleObject defense in ObjectCreationManager.ALL_DEFENSES)
		{
			if(defense.objectId.myID == 7) //for now this one has no intro
				continue;

			if(defense.objectId.myID != 8)
			{
				MeshRenderer[] meshes = defense.obj.GetComponentsInChildren<MeshRenderer>();
				foreach(MeshRenderer mesh in meshes)
				{
					if(mesh.gameObject.name.Contains("Tank_Skill_Shield"))
						continue;
					mesh.material.shader = EffectsManager.instance.mobileDiffuseShader;
				}
			}
		}

		Camera.main.gameObject.GetComponent<CameraControl>().enabled = false;		
		_initialPosition = Camera.main.transform.position;

		Transform lastSlot = Tools.GetLastRightSlot();
		transform.position = new Vector3(Camera.main.transform.position.x,Camera.main.transform.position.y,lastSlot.transform.position.z);
		transform.rotation = Camera.main.transform.rotation;
		this.GetComponent<Camera>().fieldOfView = Camera.main.fieldOfView;

		_initIntro = true;
	}
	
	/// <summary>
	/// Ends the intro: restores the regular defense shader and intro animations, skipping listed
	/// ids, returns the main camera to its start position and re-enables its controls. Under PvP it
	/// returns before the panel, tutorial callback and self-destruction, so the component stays
	/// alive.
	/// </summary>
	void onComplete()
	{
		if(!MegaManagerBattle.instance.isPvP)
			pauseButton.SetActive(true);

		active = false;
		_initIntro = false;
		_defensesPlayedIntroAnim = null;

		foreach(BattleObject defense in ObjectCreationManager.ALL_DEFENSES)
		{
			if(defense == null || defense.obj == null)
				continue;
			
			if(defense.objectId.myID == 7) //for now this one has no intro
				continue;

			if(defense.objectId.myID == 5) //for now this one has no intro
				continue;

			if(defense.objectId.myID == 11) //for now this one has no intro
				continue;

			if(defense.objectId.myID == 12)
				continue;

			if(defense.obj.GetComponent<DefensesAnimationControl>() != null)
			{
				defense.obj.GetComponent<DefensesAnimationControl>().playAnimation(0);
			}

			
			if(defense.objectId.myID != 8)
			{
				MeshRenderer[] meshes = defense.obj.GetComponentsInChildren<MeshRenderer>();
				foreach(MeshRenderer mesh in meshes)
				{
					if(mesh.gameObject.name.Contains("Tank_Skill_Shield"))
						continue;
					mesh.material.shader = EffectsManager.instance.defensesShader;
				}
				
				if(defense.objectId.myID == 15)
				{
					defense.objectId.blocked = false;
				}
			}
		}
		
		Camera.main.transform.position  = _initialPosition;
		Camera.main.gameObject.GetComponent<CameraControl>().enabled = true;

		introFinished = true;

		if(MegaManagerBattle.instance.isPvP)
			return;

		if(panelToShowOnFinish != null)
			InfoBattlePanelManager.instance.hideShowPanel(panelToShowOnFinish,true);

		TitanSelectButtonsManager.instance.SetSelectedFirstTitanButton();
		
		if(TutorialManager.instance.active && callWhenFinishedForTutorial != null)
			callWhenFinishedForTutorial();

		// Removes only this component; OnDestroy then clears instance, which is why
		// InfoBattlePanelManager checks IntroControl.instance for null.
		Destroy(this);
	}
	
	void LateUpdate()
	{
		// While the boss speech is up, nothing else in the intro runs until one touch ends;
		// skipNextTouch is not reset on this path.
		if(_waitForTapBecaouseBoosbsAreTalkinggg)
		{
			if(Input.touchCount == 1)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Ended && !skipNextTouch)
				{
					BoobsSpeachControl.instance.Hide();
					_waitForTapBecaouseBoosbsAreTalkinggg = false;
				}
			}
			return;
		}

		if(_initIntro)
		{		
			stopForSomeTime -= Time.deltaTime;
			if(stopForSomeTime <= 0)
			{
				// Moves 0.07 units per frame toward the start position, and onComplete runs once
				// it is within 0.1 units.
				transform.position = Vector3.MoveTowards(transform.position,_initialPosition, 0.07f);
				
				if(Vector3.Distance(transform.position,_initialPosition) <= 0.1f)
				{
					onComplete();
					_initIntro = false;
					return;
				}			
			}

			foreach(BattleObject defense in ObjectCreationManager.ALL_DEFENSES)
			{
				if(defense == null || defense.obj == null)
					continue;

				int defenseId = defense.objectId.myID;

				if(defenseId == 7) //for now this one has no intro
					continue;

				if(!_defensesPlayedIntroAnim.Contains(defense.obj))
				{
					Vector2 screenDefensesPosition = (Vector2)Camera.main.WorldToScreenPoint(defense.transform.position);
					// A defense counts as visible using the screen-width-quarter margin passed to
					// Tools.CheckIfPointIsOnScreen; each plays its animation once and is then
					// recorded in the list.
					if(Tools.CheckIfPointIsOnScreen(screenDefensesPosition, (Screen.width/4f), 0))
					{
						if(defense.obj.GetComponent<DefensesAnimationControl>() != null)
						{
							defense.obj.GetComponent<DefensesAnimationControl>().playAnimation(0);
						}
						
						if(defenseId == 15)
						{
                            defense.obj.SendMessage("disableLaserWallForSeconds", 0.6F);
						}

						_defensesPlayedIntroAnim.Add(defense.obj);
					}
				}
			}

			// A single finished touch skips the rest of the pass, except during the main tutorial
			// or when the touch is flagged to be skipped.
			if(Input.touchCount == 1)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Ended && !skipNextTouch && !TutorialManager.instance.active)
				{
					onComplete();
				}
			}
			skipNextTouch = false;
		}
	}
}
