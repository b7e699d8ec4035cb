/*
 * Runs the in-game level editor's IMGUI windows for slot creation, obstacle placement, slot
 * prefabs, the lose timer, scenario save/load/send and a short info message. Each window has a
 * show flag, a screen rect and, for text fields, a string kept beside its parsed value; the window
 * callbacks take an int window ID and end with GUI.DragWindow. New slots and obstacles go where a
 * ray from the screen centre hits layer 9. Saving, loading and sending go through SaveLoadManager,
 * and sending posts the scenario JSON from a coroutine. Awake sets the static instance and
 * OnDestroy clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAndCreationControl : MonoBehaviour
{
	/// <summary>
	/// Level name that the save/load text field starts with.
	/// </summary>
	public static string CURRENT_LOADED_LEVEL = "test";

	/// <summary>
	/// Set in Awake; OnDestroy clears it only while it still points at this object.
	/// </summary>
	public static UIAndCreationControl instance;

	public GameObject slotPrefab;
	public GameObject selectionPlanePrefab;
	public GameObject rangePlanePrefab;
	public GameObject tileDragAndDropPlanePrefab;
	public GameObject unwalkablePrefab;
	public GameObject towersAreaPrefab;

	public bool lockGroundSlots = false;
	public bool manuallyMoveCamera = false;

	bool _showWindow = false;
	Rect _windowRect = new Rect(100, 100, 400, 400);

	bool _showWindowSaveLoadSceario = false;
	Rect _windowRectSaveLoadSceario = new Rect(100, 100, 400, 500);
	/// <summary>
	/// Scenario name typed in the save/load window; Load, Save and Send all use it.
	/// </summary>
	string _fileName = CURRENT_LOADED_LEVEL;
	/// <summary>
	/// Filled from SaveLoadManager after each save finishes in waitBeforeLoadXml.
	/// </summary>
	List<string> _namesOfFilesSavedScenarios;

	bool _showWindowInfo = false;
	Rect _windowRectInfo = new Rect(200, 200, 200, 100);
	string _infoForInfoWindow = String.Empty;

	bool _showWindowTime = false;
	Rect _windowRectTime = new Rect(200, 100, 200, 200);
	/// <summary>
	/// Text form of the lose timer in seconds; it is parsed when Set timer is pressed and in
	/// resetTimer.
	/// </summary>
	string _timerSetingString = "30";

	bool _showWindowObstacles = false;
	Rect _windowRectObstacles = new Rect(200, 100, 500, 500);
	float _rotationOfObstacles = 0f;
	string _rotationOfObstaclesString = "0";
	/// <summary>
	/// Scale as a percentage; obstacles get this divided by 100 on every axis.
	/// </summary>
	float _scaleOfObstacles = 100f;
	string _scaleOfObstaclesString = "100";

	bool _showWindowSlotsPrefabs = false;
	Rect _windowRectSlotsPrefabs = new Rect(200, 100, 500, 500);
	int _slotWidth = 16;
	string _widthOfSlot = "16";
	int _slotHeight = 6;
	string _heightOfSlot = "6";

	/// <summary>
	/// Flipped by the Paint button in the obstacles window.
	/// </summary>
	bool _inPaintUnwakablesMode = true;
	bool _tilePerfect = true;

	#region MONO
	private void OnDestroy()
	{
		this.slotPrefab = null;
		this.selectionPlanePrefab = null;
		this.rangePlanePrefab = null;
		this.tileDragAndDropPlanePrefab = null;
		this.unwalkablePrefab = null;
		this.towersAreaPrefab = null;
		CleanUpUtils.CleanUp<string>(ref _namesOfFilesSavedScenarios);

		// Another instance may have replaced this one since Awake, so only our own reference is
		// cleared.
		if (UIAndCreationControl.instance == this)
		{
			UIAndCreationControl.instance = null;
		}
	}

	void Awake()
	{
		instance = this;
	}
	#endregion

	/// <summary>
	/// Posts the scenario JSON as form field data. The route is chosen from mapname with .json
	/// removed.
	/// </summary>
	IEnumerator PostTheDefenseScenario(string json, string mapname)
	{
		WWWForm form = new WWWForm();
		form.AddField("data", json);
		// WWW sends a form as POST, and the _method field asks servers that read it to treat the
		// request as PUT.
		form.AddField("_method", "PUT");
		string url;
		// "pve_event_7.json" goes to the event route as "7"; "12.json" goes to the normal route as
		// "12".
		if (mapname.Contains("pve_event"))
		{
			url = "https://toolbox.studio.example/event-map-upload/tw/" + mapname.Replace(".json", string.Empty).Replace("pve_event_", string.Empty);
		}
		else
		{
			url = "https://toolbox.studio.example/map-upload/tw/" + mapname.Replace(".json", string.Empty);
		}
		
		Debug.Log(string.Format("Sending Editor Map to {0} ...", url));
		WWW www = new WWW(url, form);
		// Waits for the request to finish before logging the response text.
		yield return www;

		Debug.Log(www.text);
	}

	void SendLevel(string fileName)
	{
		// Sending is skipped in the defense editor and in play mode.
		if (GridControl.instance.isDefenseEditor || GlobalVariables.IN_PLAY_MODE)
		{
			return;
		}

		// A save named by one of these numbers is never sent under its own name. It is only sent
		// when a bossN name is mapped to it below.
		switch (fileName.Replace(".json", string.Empty))
		{
			case "4":
			case "9":
			case "18":
			case "27":
			case "36":
			case "45":
			case "54":
			case "63":
			case "72":
			case "81":
			case "90":
			case "99":
			case "108":
			case "117":
			case "126":
				return;
		}

		if (fileName.Contains("boss"))
		{
			// The number after "boss" picks the target name, e.g. "boss3.json" becomes "18".
			// Numbers outside 1 to 15 keep the boss name.
			switch (int.Parse(fileName.Replace("boss", string.Empty).Replace(".json", string.Empty)))
			{
				case 1:
					fileName = "4";
					break;

				case 2:
					fileName = "9";
					break;

				case 3:
					fileName = "18";
					break;

				case 4:
					fileName = "27";
					break;

				case 5:
					fileName = "36";
					break;

				case 6:
					fileName = "45";
					break;

				case 7:
					fileName = "54";
					break;

				case 8:
					fileName = "63";
					break;

				case 9:
					fileName = "72";
					break;

				case 10:
					fileName = "81";
					break;

				case 11:
					fileName = "90";
					break;

				case 12:
					fileName = "99";
					break;

				case 13:
					fileName = "108";
					break;

				case 14:
					fileName = "117";
					break;

				case 15:
					fileName = "126";
					break;
			}
		}

		string path = "ScenariosSaves/" + fileName;
		// Adds .json only if it is missing, so "18" and "boss20.json" both resolve to one file
		// under ScenariosSaves.
		string saveData = SaveLoadManager.load(path.Contains(".json") ? path : path + ".json");
		StartCoroutine(PostTheDefenseScenario(saveData, fileName.Replace("ScenariosSaves/", string.Empty)));
	}

	/// <summary>
	/// Shows the info window, saves the scenario, reloads the active scene when in play mode, and
	/// then refreshes the saved-file list.
	/// </summary>
	IEnumerator waitBeforeLoadXml(string fileName)
	{
		this.createInfoWindow("Saving scenario. Please wait...");
		// The pause gives the info message time to be drawn before the save starts.
		yield return new WaitForSeconds(0.1f);
		string xmlText = SaveLoadManager.saveScenarioXml(fileName.Contains(".json") ? fileName : fileName + ".json", false);

		if (GlobalVariables.IN_PLAY_MODE)
		{
			SceneLoaderHelper.LoadScene(SceneLoaderHelper.GetActiveSceneName());
		}
		_namesOfFilesSavedScenarios = SaveLoadManager.getAllScenariosSavesFileNames();
		this.closeInfoWindow();
	}

	private void doMyWindowSlotsPrefabs(int windowID)
	{
		if (GUI.Button(new Rect(470, 10, 20, 20), "X"))
		{
			_showWindowSlotsPrefabs = false;
		}

		// Lays the buttons out in columns of ten. The tenth button resets ly to 0 and moves lx on,
		// so item 10 starts the second column at x=110, y=35.
		List<string> slotsPrefabsFileNames = SaveLoadManager.getAllSlotsPrefabsNames();
		int ly = 0;
		int lx = 0;
		foreach (string item in slotsPrefabsFileNames)
		{
			if (GUI.Button(new Rect(10 + 100 * lx, 35 + 35 * ly, 100, 35), item))
			{
				// Loads the chosen slot prefab with -1, -1 as its position arguments.
				SaveLoadManager.loadSlotXml(item, -1, -1, false);
			}
			ly++;
			int listCycle = (ly % 10);
			if (listCycle == 0)
			{
				ly = 0;
			}
			lx = (listCycle == 0 ? lx + 1 : lx);
		}
	}

	private void doMyWindowObstacles(int windowID)
	{
		int posx = 0;
		int posz = 0;
		// Finds the point in the middle of the screen on layer 9 within 100 units and rounds it to
		// whole units, e.g. x 3.6 becomes 4. With no hit it stays at 0,0.
		Ray screenray = CameraManager.Instance.sceneCamera.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));
		RaycastHit[] hits = Physics.RaycastAll(screenray, 100.0f);
		foreach (RaycastHit item in hits)
		{
			if (item.collider.gameObject.layer == 9)
			{
				posx = Mathf.RoundToInt(item.point.x);
				posz = Mathf.RoundToInt(item.point.z);
				break;
			}
		}

		if (GUI.Button(new Rect(470, 10, 20, 20), "X"))
		{
			_showWindowObstacles = false;
		}

		if (GUI.Button(new Rect(220, 40, 100, 35), "Create Unwalkable"))
		{
			GameObject go = ObjectsInstantiator.LoadObject(this.unwalkablePrefab, new Vector3(posx, 0, posz), this.unwalkablePrefab.transform.rotation);
			// The new object starts being dragged right away through the DragControl on its mesh
			// child.
			go.transform.Find("mesh").GetComponent<DragControl>().initDrag(false);
			GridControl.instance.customUnwalkablesObjects.Add(go);
		}

		if (GUI.Button(new Rect(320, 40, 100, 35), this._inPaintUnwakablesMode == false ? "ON Paint" : "OFF Paint"))
		{
			this._inPaintUnwakablesMode = !this._inPaintUnwakablesMode;
		}

		this._tilePerfect = GUI.Toggle(new Rect(220, 75, 150, 35), this._tilePerfect, "Tile Perfect");

		GUI.Label(new Rect(10, 40, 100, 35), "Rotation:");
		_rotationOfObstaclesString = GUI.TextField(new Rect(110, 40, 100, 35), _rotationOfObstaclesString);
		_rotationOfObstacles = float.Parse(_rotationOfObstaclesString);

		GUI.Label(new Rect(10, 75, 100, 35), "Scale:");
		_scaleOfObstaclesString = GUI.TextField(new Rect(110, 75, 100, 35), _scaleOfObstaclesString);
		_scaleOfObstacles = float.Parse(_scaleOfObstaclesString);

		int lindex = 0;
		foreach (GameObject item in ObjectCreationManager.instance.obstaclesPrefabs)
		{
			if (item == null)
			{
				// The index still advances over empty entries, so each prefab keeps its list
				// position in both the button row and the ID passed on.
				lindex++;
				continue;
			}
			
			if (GUI.Button(new Rect(10, 110 + 25 * lindex, 150, 25), item.name))
			{
				// The prefab list position plus 5 is the type ID passed to CreateObstacle. A scale
				// text of "150" gives 1.5 on x, y and z.
				GameObject go = ObjectCreationManager.instance.CreateObstacle(
				lindex + 5,
				posx,
				posz,
				0,
				_rotationOfObstacles,
				0,
				_scaleOfObstacles / 100,
				_scaleOfObstacles / 100,
				_scaleOfObstacles / 100
				);

				DragControl dc = go.transform.Find("mesh").GetComponent<DragControl>();
				dc.tilePerfect = _tilePerfect;

				//THIS IS TO ROTATE THE TILES BASED ON THE TYPE 
				float extraRot = 0;
				switch (dc.myID)
				{
					case 0: //wall 1
						extraRot = 90;
						break;
					case 1://wall 2
						extraRot = 90;
						break;
					case 2://corner 1
						extraRot = 90;
						break;
					case 3://corner 2
						extraRot = 90;
						break;
					case 4://cube
						extraRot = 180;
						break;
				}
				// Adds the type's yaw to the entered rotation, e.g. a cube (ID 4) entered as 30
				// ends up 180 degrees further on.
				go.transform.Rotate(0, extraRot, 0);

				//this updates the camera target
				CameraControl.instance.target = go.transform;
			}
			lindex++;
		}


		GUI.DragWindow();
	}

	private void doMyWindowTime(int windowID)
	{
		if (GUI.Button(new Rect(170, 10, 20, 20), "X"))
		{
			_showWindowTime = false;
		}

		if (GUI.Button(new Rect(10, 35, 150, 35), "Set timer"))
		{
			// Only changes the timer when the button is pressed; typing alone does not.
			GlobalVariables.TIME_TO_LOOSE = float.Parse(_timerSetingString);
		}
		_timerSetingString = GUI.TextField(new Rect(10, 70, 150, 35), _timerSetingString);
		GUI.DragWindow();
	}

	/// <summary>
	/// Puts the lose timer back to the last value typed in the time window.
	/// </summary>
	public void resetTimer()
	{
		GlobalVariables.TIME_TO_LOOSE = float.Parse(_timerSetingString);
	}

	/// <summary>
	/// Copies the live timer into the text field so the window shows the current value.
	/// </summary>
	public void setTheTimerStringToCurrentTimeToLooseValue()
	{
		_timerSetingString = GlobalVariables.TIME_TO_LOOSE.ToString();
	}

	private void doMyWindow(int windowID)
	{
		int posx = 0;
		int posz = 0;
		Ray screenray = CameraManager.Instance.sceneCamera.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));
		RaycastHit[] hits = Physics.RaycastAll(screenray, 100.0f);
		foreach (RaycastHit item in hits)
		{
			if (item.collider.gameObject.layer == 9)
			{
				posx = Mathf.RoundToInt(item.point.x);
				posz = Mathf.RoundToInt(item.point.z);
				break;
			}
		}

		if (GUI.Button(new Rect(370, 10, 20, 20), "X"))
		{
			_showWindow = false;
		}

		if (GUI.Button(new Rect(220, 35, 170, 55), "Create"))
		{
			_showWindow = false;

			// Creates a slot of the typed width and height at the screen-centre point, closes this
			// window and makes the camera follow the slot.
			GameObject slotTile = ObjectCreationManager.instance.CreateSlot(_slotWidth, _slotHeight, posx, posz, false);
			CameraControl.instance.target = slotTile.transform;
		}

		GUI.Label(new Rect(10, 35, 100, 25), "Width");
		_widthOfSlot = GUI.TextField(new Rect(110, 35, 100, 25), _widthOfSlot);
		// Re-parsed every time the window is drawn, so Create uses whatever is in the fields at
		// that moment.
		_slotWidth = int.Parse(_widthOfSlot);
		GUI.Label(new Rect(10, 65, 100, 25), "Height");
		_heightOfSlot = GUI.TextField(new Rect(110, 65, 100, 25), _heightOfSlot);
		_slotHeight = int.Parse(_heightOfSlot);
		GUI.DragWindow();
	}

	private void doMyWindowSaveLoadSceario(int windowID)
	{
		if (GUI.Button(new Rect(370, 10, 20, 20), "X"))
		{
			_showWindowSaveLoadSceario = false;
		}
		if (GUI.Button(new Rect(10, 35, 100, 35), "Load"))
		{
			// Clears the door reference before loading, so nothing is left pointing at the
			// previous scenario's door.
			GridControl.instance.doorObject = null;
			SaveLoadManager.loadScenarioXml(_fileName);
		}
		if (GUI.Button(new Rect(110, 35, 100, 35), "Save"))
		{
			// Starts the coroutine by its method name. The save is delayed so the info window can
			// appear first.
			StartCoroutine("waitBeforeLoadXml", _fileName);
		}
		if (GUI.Button(new Rect(210, 35, 100, 35), "Send"))
		{
			SendLevel(_fileName);
		}
		_fileName = GUI.TextField(new Rect(10, 70, 200, 35), _fileName);

		int lindex = 0;
		// Clicking a listed save copies its name into the file name field. It does not load it.
		foreach (var item in _namesOfFilesSavedScenarios)
		{
			if (GUI.Button(new Rect(10, 110 + 20 * lindex, 100, 20), item))
			{
				_fileName = item;
			}
			lindex++;
		}
		GUI.DragWindow();
	}

	private void doMyWindowInfo(int windowID)
	{
		if (GUI.Button(new Rect(170, 10, 20, 20), "X"))
		{
			_showWindowInfo = false;
		}
		GUI.Label(new Rect(20, 40, 160, 35), _infoForInfoWindow);
		GUI.DragWindow();
	}

	/// <summary>
	/// The message stays up until closeInfoWindow is called or the window's X is pressed.
	/// </summary>
	public void createInfoWindow(string info)
	{
		_infoForInfoWindow = info;
		_showWindowInfo = true;
	}

	public void closeInfoWindow()
	{
		_showWindowInfo = false;
	}
}
