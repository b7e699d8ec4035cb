/*
 * Serializes the level editor's grid, slots and free-placed obstacles into JSON and rebuilds them
 * from JSON, with a separate XML format for single reusable slots. Savers walk a 30-wide by
 * GridControl.WORLD_HEIGHT grid, reading layer 0 of GridControl.instance.gridIDs,
 * slotWidthAndHeightIDs and the obstacle list in ObjectCreationManager. Loaders reallocate those
 * arrays, fill them from JSON and call GridControl.instance.recreateScenario before spawning
 * obstacles, so obstacles are created only after the grid exists. Two JSON shapes exist: the
 * alliance one keys cell ids as "_gid" and adds unique ids and barrier indices, while the other
 * keys them as "id" with optional "ai" values. Files are written under ./Assets/Resources on disk
 * but read back through Resources.Load, and CheckMapObjects validates a built map against the
 * player's defense building limits.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine.SceneManagement;

/// <summary>
/// All members are static and act on the GridControl, ObjectCreationManager and
/// UIAndCreationControl singletons; the constructor holds no state.
/// </summary>
public class SaveLoadManager
{
	/// <summary>
	/// PlayerPrefs key for the defence editor's scenario JSON: saveScenarioXml writes it when
	/// defenseEditor is true, and loadScenarioXmlDefense reads it when given "NULL".
	/// </summary>
	public const string DEFENCE_EDITOR_SAVE_NAME = "defenseEditorSave";

	public SaveLoadManager()
	{
	}

	/// <summary>
	/// Builds the alliance-format JSON string and returns it without writing it anywhere. Each slot
	/// origin with a non-zero width becomes {w,h,x,z}, and each non-zero grid cell becomes
	/// {_gid,x,z}. Example: a cell at w=4, h=10 holding 778 is written as {"_gid":0,"x":4,"z":10},
	/// which loadAllianceScenarioXmlDefense turns into DEFENSES_EDITOR_SPAWN_AREA_INVALID.
	/// </summary>
	public static string saveAllianceScenarioXml()
	{
		GridControl.instance.cleanSceanrio();
		JSONClass mainJson = new JSONClass();
		JSONArray gridArray = new JSONArray();
		JSONArray slotsArray = new JSONArray();
		JSONArray obstaclesArray = new JSONArray();
		// The width bound is the literal 30, matching the size the loaders allocate for that
		// dimension of gridIDs and slotWidthAndHeightIDs.
		for (int w = 0; w < 30; w++) 
		{
			for (int h = 0; h < GridControl.WORLD_HEIGHT; h++) 
			{
				if (GridControl.instance.slotWidthAndHeightIDs[w, h, 0] != 0) 
				{
					JSONClass j = new JSONClass();
					int width = GridControl.instance.slotWidthAndHeightIDs[w, h, 0];
					int height = GridControl.instance.slotWidthAndHeightIDs[w, h, 1];
					int x = w;
					int z = h;
					j["w"] = new JSONData(width);
					j["h"] = new JSONData(height);
					j["x"] = new JSONData(x);
					j["z"] = new JSONData(z);
					slotsArray.Add(j);
				}
				if (GridControl.instance.gridIDs[0, w, h] != 0) 
				{
					JSONClass j = new JSONClass();
					int x = w;
					int z = h;
					int type = GridControl.instance.gridIDs[0, w, h];
					j["_gid"] = new JSONData(type == 778 ? 0 : type);
					j["x"] = new JSONData(x);
					j["z"] = new JSONData(z);


					// For defenses and for ids 5, 11 and 12, the entry also carries the cell
					// object's ObjectID.uniqueId, the barrier index from GetBarrier and a type
					// string. This needs a GameObject with an ObjectID at gridGameObjects[0,w,h];
					// a missing object there makes the access throw.
					if (Tools.IsTheIdDefense(type, true) || type == 5 || type == 11 || type == 12) {
						j["id"] = new JSONData( GridControl.instance.gridGameObjects[0, w, h].GetComponent<ObjectID>().uniqueId );

						// GetBarrier collects and sorts the barrier slots again on every call, so
						// this runs once per such cell.
						j["b"] = new JSONData( GetBarrier(z) );

						// Ids 5, 11 and 12 are labelled "titan" and 7 "wonder"; every other
						// defense takes its name from
						// AllianceDefenseEditorManager.getDefenseNameBasedOnID.
						string _type = string.Empty;
						if( type == 5 || type == 11 || type == 12 ) {
							_type = "titan";
						} else if( type == 7 ) {
							_type = "wonder";
						} else {
							_type = AllianceDefenseEditorManager.getDefenseNameBasedOnID(type);
						}
						j["type"] = new JSONData( _type );
					}

					
					// Loaders fill every cell with 777 before applying entries, so skipping 777
					// keeps untouched cells out of the saved grid.
					if( type != 777 )
					{
						gridArray.Add(j);
					}
				}
			}
		}
		// Obstacles are stored by world position and full Euler rotation and scale, and null
		// entries in the list are skipped. The id comes from the DragControl on a child named
		// "mesh", which must exist.
		foreach (GameObject o in ObjectCreationManager.instance.customObstaclesObjects)
		{
			if (o != null)
			{
				JSONClass j = new JSONClass();
				int id = o.transform.Find("mesh").GetComponent<DragControl>().myID;
				float posX = o.transform.position.x;
				float posZ = o.transform.position.z;
				float rotX = o.transform.rotation.eulerAngles.x;
				float rotY = o.transform.rotation.eulerAngles.y;
				float rotZ = o.transform.rotation.eulerAngles.z;
				float scaleX = o.transform.localScale.x;
				float scaleY = o.transform.localScale.y;
				float scaleZ = o.transform.localScale.z;

				j["id"] = new JSONData(id);
				j["x"] = new JSONData(posX);
				j["z"] = new JSONData(posZ);
				JSONClass r = new JSONClass();
				r["x"] = new JSONData(rotX);
				r["y"] = new JSONData(rotY);
				r["z"] = new JSONData(rotZ);
				j.Add("rot", r);
				JSONClass s = new JSONClass();
				s["x"] = new JSONData(scaleX);
				s["y"] = new JSONData(scaleY);
				s["z"] = new JSONData(scaleZ);
				j.Add("scale", s);
				obstaclesArray.Add(j);
			}
		}

		// The loader compares this value against slot pairs to decide which slots to restore.
		int barrier = GetLastBarrier();

		mainJson.Add("grid", gridArray);
		mainJson.Add("slots", slotsArray);
		mainJson.Add("obstacles", obstaclesArray);
		mainJson["barrier"] = new JSONData(barrier);

		return mainJson.ToString();
	}

	/// <summary>
	/// Orders SlotControls by descending world z, so after Sort the slot furthest along z comes
	/// first and gets barrier index 1.
	/// </summary>
	private static int CompareSlots( SlotControl a, SlotControl b ) {
		if( a.transform.position.z < b.transform.position.z ) {
			return 1;
		}
		if( a.transform.position.z > b.transform.position.z ) {
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Orders {x,z,w,h} arrays by ascending z (index 1) for the alliance loader, the opposite
	/// direction from the SlotControl overload.
	/// </summary>
	private static int CompareSlots( int[] a, int[] b ) {
		if( a[1] > b[1] ) {
			return 1;
		}
		if( a[1] < b[1] ) {
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Returns the 1-based position, in descending-z order, of the first active-barrier slot whose
	/// testForHavingDefensesAndUpdate returns true, or 0 if none does. Example: active barrier
	/// slots at z 40, 25 and 10, with only the z=25 one reporting defenses, give 2. The loop stops
	/// at the first match, so slots after it are not tested or updated.
	/// </summary>
	private static int GetLastBarrier() {
		List<SlotControl> slots = new List<SlotControl>();
		foreach( GameObject o in ObjectCreationManager.instance.slotsObjects ) {
			SlotControl s = o.GetComponent<SlotControl>();
			if( s.barrier.activeSelf ) {
				slots.Add( s );
			}
		}
		slots.Sort( CompareSlots );
		int i = 1;
		foreach( SlotControl slot in slots ) {
			if( slot.testForHavingDefensesAndUpdate() ) {
				Debug.Log("LAST BARRIER: "+i);
				return i;
			}
			i++;
		}
		return 0;
	}

	/// <summary>
	/// Uses the same slot set and ordering as GetLastBarrier but asks each slot
	/// TestForHavingTHISDefenses(z) for one grid row. It returns the 1-based index of the first
	/// match, or 0 when none matches.
	/// </summary>
	private static int GetBarrier( int z ) {
		List<SlotControl> slots = new List<SlotControl>();
		foreach( GameObject o in ObjectCreationManager.instance.slotsObjects ) {
			SlotControl s = o.GetComponent<SlotControl>();
			if( s.barrier.activeSelf ) {
				slots.Add( s );
			}
		}
		slots.Sort( CompareSlots );
		int barrier = 1;
		foreach( SlotControl slot in slots ) {
			if( slot.TestForHavingTHISDefenses(z) ) {
				return barrier;
			} else {
				barrier++;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Rebuilds the scene from an alliance-format JSON object and shifts every grid, slot and
	/// obstacle z by moveZ. The arrays are reallocated and layer 0 is filled with 777 first, so
	/// cells absent from the JSON stay 777 and the savers skip them again. Entries index the arrays
	/// directly, so an x outside 0..29 or a shifted z outside 0..WORLD_HEIGHT-1 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static void loadAllianceScenarioXmlDefense(JSONClass map, int moveZ = 0)
	{
		GridControl.instance.cleanSceanrio();
		GridControl.instance.gridIDs = new int[6, 30, GridControl.WORLD_HEIGHT];
		GridControl.instance.slotWidthAndHeightIDs = new int[30, GridControl.WORLD_HEIGHT, 2];
		for (int w = 0; w < 30; w++) 
		{
			for (int h = 0; h < GridControl.WORLD_HEIGHT; h++) 
			{
				GridControl.instance.gridIDs[0, w, h] = 777;
			}
		}

		JSONClass json = map;

		foreach (JSONNode i in json["grid"].AsArray) 
		{
			int x = (int)i.AsObject["x"].AsInt;
			int z = (int)i.AsObject["z"].AsInt + moveZ;
			int type = (int)i.AsObject["_gid"].AsInt;
			
			// A non-zero unique id is registered in uniqueIdsList and in gridUniqueIDs for the
			// cell, for titans as well.
			int uniqueId = i.AsObject["id"].AsInt;
			if( uniqueId != 0 ) {
				GridControl.instance.uniqueIdsList.Add( uniqueId );
				GridControl.instance.gridUniqueIDs[0, x, z] = uniqueId;
			}

			// 0 is mapped back to DEFENSES_EDITOR_SPAWN_AREA_INVALID. Ids 5, 11 and 12 are not
			// written into gridIDs; they are queued in titansToCreate as {x, z, uniqueId}, leaving
			// the cell at 777. Any other id is stored as it is.
			switch( type ) {
				case 0:
					GridControl.instance.gridIDs[0, x, z] = (int)Const.Ids.DEFENSES_EDITOR_SPAWN_AREA_INVALID;
				break;
				case 11:
				case 12: 
				case 5:
					GridControl.instance.titansToCreate.Add(new object[] { x, z, uniqueId} );
				break;
				default:
					GridControl.instance.gridIDs[0, x, z] = type;
				break;
			}
		}

		int barrier = json["barrier"].AsInt;
		Debug.Log( "LAST BARRIER LOAD: "+barrier );
		// With INITIAL_EDITING set, the stored barrier is ignored and every slot is restored.
		if( MegaManagerAllianceDefense.INITIAL_EDITING ) {
			barrier = 0;
		}
		int firstBarrierZ = 0;
		// Slots are sorted by ascending z and numbered b from 1, and each pair shares a level
		// ceil(b/2). Only slots whose level is at least barrier are restored. Example with barrier
		// 2 and five slots: b=1 and 2 give level 1 and are dropped, b=3 and 4 give 2 and b=5 gives
		// 3, so three slots are kept and firstBarrierZ is the z of the b=3 slot.
		if( barrier > 1 ) {
			List<int[]> slots = new List<int[]>();
			foreach (JSONNode i in json["slots"].AsArray) 
			{
				int width = (int)i.AsObject["w"].AsInt;
				int height = (int)i.AsObject["h"].AsInt;
				int x = (int)i.AsObject["x"].AsInt;
				int z = (int)i.AsObject["z"].AsInt + moveZ;
				slots.Add( new int[]{ x, z, width, height } );
			}
			slots.Sort( CompareSlots );
			int b = 1;
			int plus = 0;
			foreach( int[] s in slots ) {
				int current = Mathf.CeilToInt(((float)b)/2f);
				if( current >= barrier ) {
					GridControl.instance.slotWidthAndHeightIDs[s[0], s[1], 0] = s[2];
					GridControl.instance.slotWidthAndHeightIDs[s[0], s[1], 1] = s[3];
					if( plus == 0 ) {
						firstBarrierZ = s[1];
					}
					plus++;
				}
				b++;
			}
		} else {
			foreach (JSONNode i in json["slots"].AsArray) 
			{
				int width = (int)i.AsObject["w"].AsInt;
				int height = (int)i.AsObject["h"].AsInt;
				int x = (int)i.AsObject["x"].AsInt;
				int z = (int)i.AsObject["z"].AsInt + moveZ;
				GridControl.instance.slotWidthAndHeightIDs[x, z, 0] = width;
				GridControl.instance.slotWidthAndHeightIDs[x, z, 1] = height;
			}
		}


		// This must run after both arrays are filled and before obstacles are created below.
		GridControl.instance.recreateScenario();

		
		foreach (JSONNode i in json["obstacles"].AsArray) 
		{
			int id = (int)i.AsObject["id"].AsInt;
			float x = (float)i.AsObject["x"].AsFloat;
			float z = (float)i.AsObject["z"].AsFloat + moveZ;
			float rotX = (float)i.AsObject["rot"].AsObject["x"].AsFloat;
			float rotY = (float)i.AsObject["rot"].AsObject["y"].AsFloat;
			float rotZ = (float)i.AsObject["rot"].AsObject["z"].AsFloat;
			float scaleX = (float)i.AsObject["scale"].AsObject["x"].AsFloat;
			float scaleY = (float)i.AsObject["scale"].AsObject["y"].AsFloat;
			float scaleZ = (float)i.AsObject["scale"].AsObject["z"].AsFloat;

			// Only obstacles at least 6 units past firstBarrierZ are created; with firstBarrierZ
			// at 0, this still drops any obstacle whose shifted z is below 6.
			if( z >= firstBarrierZ + 6 ) {
				ObjectCreationManager.instance.CreateObstacle(id, x, z, rotX, rotY, rotZ, scaleX, scaleY, scaleZ);
			}
		}
	}

	/// <summary>
	/// Validates layer 0 against the player's defense building level and returns true only when
	/// every check passes. Titans (WAR_TITAN_ARMORED, WARCHIEF and JUGGERNAUT by ObjectID.myID) are
	/// counted by titanClass.uid and limited to maxTitans. Other objects are counted by defenseName
	/// and limited by the level's turrets dictionary, and DefenseEditorManager.CheckAllSlotsAreFine
	/// then checks per-slot limits. The first failure shows one localized popup and returns false,
	/// so each call reports a single problem.
	/// </summary>
	public static bool CheckMapObjects() {
		// Limits come from the data entry for the current level of the player's DEFENSE building.
		DefenseBuildingData bdata = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel];
		int titansAllowed = bdata.maxTitans;
		ObmelorDictionary<string, int> turretsAllowed = bdata.turrets;
		List<string> titansInMap = new List<string>();
		Dictionary<string, int> turretsInMap = new Dictionary<string, int>();

		for( int w = 0; w < 30; w++ ) {
			for( int h = 0; h < GridControl.WORLD_HEIGHT; h++ ) {
				if( GridControl.instance.gridIDs[0, w, h] != 0 ) {
					int type = GridControl.instance.gridIDs[0, w, h];
					// The spawn-area-invalid id is reset to 0 here, which only affects the type <
					// 1000000 test below.
					if( type == (int)Const.Ids.DEFENSES_EDITOR_SPAWN_AREA_INVALID ) {
						type = 0;
					}
					// Cells are not counted when they have no object, no ObjectID, an id of
					// 1000000 or more, or an object whose myID is DEFENSES_EDITOR_SPAWN_AREA.
					GameObject o = GridControl.instance.gridGameObjects[0, w, h];
					if( o == null ) {
						continue; // Sanity check...
					}
					ObjectID id = o.GetComponent<ObjectID>();
					if( id != null && type < 1000000 ) {
						int tid = id.myID;
						if( tid == (int)Const.Ids.DEFENSES_EDITOR_SPAWN_AREA ) {
							continue;
						}
						if( tid == (int)Const.Ids.WAR_TITAN_ARMORED 
						   || tid == (int)Const.Ids.WAR_TITAN_WARCHIEF 
						   || tid == (int)Const.Ids.WAR_TITAN_JUGGERNAUT ) {

							string uid = id.titanClass.uid;
							// Two cells showing the same titan share a uid. The popup's second
							// button (ok == false) removes all titans through
							// DefenseEditorManager.
							if( titansInMap.Contains( uid ) ) {
								Debug.LogWarning( "Duplicated titan with uid "+uid);
								string message = id.titanClass.titanData.name;
								message = string.Format(LocalizationManager.Instance.GetText("tid_duplicated_titans"), message);
								PopupManager.Instance.ShowPopupChoice(LocalizationManager.Instance.GetText("tid_error"), message, LocalizationManager.Instance.GetText("tid_ok"), LocalizationManager.Instance.GetText("tid_defenses_removealltitans"), delegate(bool ok) {
									if(!ok) {
										DefenseEditorManager.instance.OnRemoveAllTitansButtonTouch();
									}
								} );
								return false;
							}
							// The limit is checked after adding, so with maxTitans 2 the third
							// distinct titan fails.
							titansInMap.Add( uid );
							if( titansInMap.Count > titansAllowed ) {
								Debug.LogWarning( "Too much titans [current: "+ titansInMap.Count +", allowed: "+ titansAllowed +"]");
								string message = LocalizationManager.Instance.GetText("tid_titans");
								message = string.Format(LocalizationManager.Instance.GetText("tid_excedents_in_map"), message);
								PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_error"), message, null);
								return false;
							}
						} else {
							// A turret name missing from the allowed dictionary fails on its first
							// copy. An allowed name fails once its count exceeds the limit; with a
							// limit of 3, the fourth copy fails. Both messages look up
							// defensesDescritpionData by that name.
							string name = id.defenseName;
							if (turretsInMap.ContainsKey(name)) {
								turretsInMap[name]++;
							} else {
								turretsInMap.Add(name, 1);
							}
							if( turretsAllowed.ContainsKey(name) ) {
								if( turretsInMap[name] > turretsAllowed[name] ) {
									Debug.LogWarning( "Too much turrets of type '"+name+"'! [current: "+ turretsInMap[name] +", allowed: "+ turretsAllowed[name] +"]");
									string message = string.Format("'{0}'", LocalizationManager.Instance.GetText(GameDataManager.Instance.defensesDescritpionData[name].name).ToLower());
									message = string.Format(LocalizationManager.Instance.GetText("tid_excedents_in_map"), message);
									PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_error"), message, null);
									return false;
								}
							} else {
								Debug.LogWarning( "Turret of type '"+name + "' not compatible or not allowed!");
								string message = string.Format("'{0}'", LocalizationManager.Instance.GetText(GameDataManager.Instance.defensesDescritpionData[name].name).ToLower());
								message = string.Format(LocalizationManager.Instance.GetText("tid_excedents_in_map"), message);
								PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_error"), message, null);
								return false;
							}
						}
					}
				}
			}
		}

		// Reached only after the whole grid has passed; badSlot is formatted into the message.
		int badSlot;
		if( !DefenseEditorManager.instance.CheckAllSlotsAreFine(out badSlot) ) {
			Debug.LogWarning( "Too many turrents in slot "+badSlot+"!");
			string message = string.Format(LocalizationManager.Instance.GetText("tid_excedents_in_map_slot"),badSlot);
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_error"), message, null);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Builds the non-alliance JSON shape and returns it. Unless defenseEditor is set or the name
	/// contains "__temp", fileName becomes CURRENT_LOADED_LEVEL. With defenseEditor, the JSON goes
	/// to PlayerPrefs under DEFENCE_EDITOR_SAVE_NAME; otherwise it is written to
	/// ScenariosSaves/fileName under Assets/Resources and the info window is closed. Cell ids are
	/// keyed "id" here, not "_gid" as in the alliance shape.
	/// </summary>
	public static string saveScenarioXml(string fileName, bool defenseEditor = false)
	{
		if( !defenseEditor && !fileName.Contains("__temp")) { 
			UIAndCreationControl.CURRENT_LOADED_LEVEL = fileName;
		}
		
		GridControl.instance.cleanSceanrio();
		JSONClass mainJson = new JSONClass();
		JSONArray gridArray = new JSONArray();
		JSONArray slotsArray = new JSONArray();
		JSONArray obstaclesArray = new JSONArray();
		for (int w = 0; w < 30; w++) 
		{
			for (int h = 0; h < GridControl.WORLD_HEIGHT; h++) 
			{
				if (GridControl.instance.slotWidthAndHeightIDs[w, h, 0] != 0) 
				{
					JSONClass j = new JSONClass();
					int width = GridControl.instance.slotWidthAndHeightIDs[w, h, 0];
					int height = GridControl.instance.slotWidthAndHeightIDs[w, h, 1];
					int x = w;
					int z = h;
					j["w"] = new JSONData(width);
					j["h"] = new JSONData(height);
					j["x"] = new JSONData(x);
					j["z"] = new JSONData(z);
					slotsArray.Add(j);
				}
				if (GridControl.instance.gridIDs[0, w, h] != 0) 
				{
					JSONClass j = new JSONClass();
					int x = w;
					int z = h;
					int type = GridControl.instance.gridIDs[0, w, h];

					// Ids above 100000 are also copied to "ai"; for titans, that value is replaced
					// below.
					if( type > 100000 ) {
						j["ai"] = new JSONData(type);
					}

					j["x"] = new JSONData(x);
					j["z"] = new JSONData(z);
					// 778 is again saved as 0, which the loaders map to
					// DEFENSES_EDITOR_SPAWN_AREA_INVALID.
					j["id"] = new JSONData(type == 778 ? 0 : type);

					GameObject o = GridControl.instance.gridGameObjects[0, w, h];
					ObjectID id = o != null ? o.GetComponent<ObjectID>() : null;
					if( o != null && id != null && type < 1000000 ) {
						int tid = id.myID;
						if( tid == (int)Const.Ids.WAR_TITAN_ARMORED 
						   || tid == (int)Const.Ids.WAR_TITAN_WARCHIEF 
						   || tid == (int)Const.Ids.WAR_TITAN_JUGGERNAUT ) {

							// The titan's key in completedTitans is found by reference and stored
							// as 10000 plus that key; key "3" gives an ai of 10003, which the
							// loaders write into the cell. If the titan is not found, titanID
							// stays -1 and ai becomes 9999, which the loaders' >= 10000 test
							// ignores. int.Parse throws if the matched key is not numeric.
							Titan tit = id.titanClass;

							int titanID = -1;
							foreach( KeyValuePair<string, Titan> ppp in PlayerManager.Instance.player.completedTitans ) {
								if( ppp.Value == tit ) {
									titanID = int.Parse( ppp.Key );
									break;
								}
							}
							j["ai"] = new JSONData(10000 + titanID);
						}
					}

					if( type != 777 ) {
						gridArray.Add(j);
					}
				}
			}
		}
		foreach (GameObject o in ObjectCreationManager.instance.customObstaclesObjects)
		{
			if (o != null)
			{
				JSONClass j = new JSONClass();
				int id = o.transform.Find("mesh").GetComponent<DragControl>().myID;
				float posX = o.transform.position.x;
				float posZ = o.transform.position.z;
				float rotX = o.transform.rotation.eulerAngles.x;
				float rotY = o.transform.rotation.eulerAngles.y;
				float rotZ = o.transform.rotation.eulerAngles.z;
				float scaleX = o.transform.localScale.x;
				float scaleY = o.transform.localScale.y;
				float scaleZ = o.transform.localScale.z;

				j["id"] = new JSONData(id);
				j["x"] = new JSONData(posX);
				j["z"] = new JSONData(posZ);
				JSONClass r = new JSONClass();
				r["x"] = new JSONData(rotX);
				r["y"] = new JSONData(rotY);
				r["z"] = new JSONData(rotZ);
				j.Add("rot", r);
				JSONClass s = new JSONClass();
				s["x"] = new JSONData(scaleX);
				s["y"] = new JSONData(scaleY);
				s["z"] = new JSONData(scaleZ);
				j.Add("scale", s);
				obstaclesArray.Add(j);
			}
		}
		mainJson.Add("grid", gridArray);
		mainJson.Add("slots", slotsArray);
		mainJson.Add("obstacles", obstaclesArray);

		// Both branches return the same string.
		if( !defenseEditor ) {
			save("ScenariosSaves/" + fileName, mainJson.ToString());
			UIAndCreationControl.instance.closeInfoWindow();
		} else {
			PlayerPrefs.SetString( SaveLoadManager.DEFENCE_EDITOR_SAVE_NAME, mainJson.ToString() );
			PlayerPrefs.Save();
		}
		return mainJson.ToString();
	}

	/// <summary>
	/// Writes one slot, plus the obstacles, unwalkable markers and tower-area markers on its
	/// footprint, to SlotsSaves/_SLOT_&lt;name&gt;.xml. The template's six children are addressed
	/// by index 0..5 (name, width, height, obstacles, unwalkables, towerArea), and loadSlotXml
	/// reads them by the same indexes, so their order must not change. Each object list is scanned
	/// again for every footprint cell, so the cost per list is width × height × list length.
	/// </summary>
	public static void saveSlotXml(GameObject slot, string name)
	{
		XmlDocument doc = new XmlDocument();
		doc.InnerXml = "<slot><name></name><width></width><height></height><obstacles></obstacles><unwalkables></unwalkables><towerArea></towerArea></slot>";
		doc.ChildNodes[0].ChildNodes[0].InnerText = name;
		doc.ChildNodes[0].ChildNodes[1].InnerText = slot.GetComponent<SlotControl>().width.ToString();
		doc.ChildNodes[0].ChildNodes[2].InnerText = slot.GetComponent<SlotControl>().height.ToString();
		int slotX = Mathf.RoundToInt(slot.transform.position.x);
		int slotZ = Mathf.RoundToInt(slot.transform.position.z);
		string obsts = string.Empty;
		for (int w = 0; w < slot.GetComponent<SlotControl>().width; w++) 
		{
			for (int h = 0; h < slot.GetComponent<SlotControl>().height; h++) 
			{
				foreach (GameObject o in ObjectCreationManager.instance.customObstaclesObjects)
				{
					if (o != null)
					{
						int x = Mathf.RoundToInt(o.transform.position.x);
						int z = Mathf.RoundToInt(o.transform.position.z);
						// An object belongs to the slot when its rounded position lands on one of
						// the footprint cells, and it is saved relative to the slot origin.
						// Example: a slot at (8, 20) and an obstacle at (9.4, 22.6) round to (9,
						// 23), giving x="1" z="3".
						if (slotX + w == x && slotZ + h == z)
						{
							// loadSlotXml reads these attributes by position, so the order id, x,
							// z, rotY, scale must be kept. Only the y rotation and the x scale are
							// stored, so loaded obstacles get zero x and z rotation and uniform
							// scale.
							obsts += "<obstacle id=\"" + o.transform.Find("mesh").GetComponent<DragControl>().myID + "\" x=\"" + (x - slotX).ToString() + "\" z=\"" + (z - slotZ).ToString() + "\" rotY=\"" + o.transform.rotation.eulerAngles.y + "\" scale=\"" + o.transform.localScale.x + "\"/>";
						}
					}
				}
			}
		}
		doc.ChildNodes[0].ChildNodes[3].InnerXml = obsts;
		string unwalks = string.Empty;
		for (int w = 0; w < slot.GetComponent<SlotControl>().width; w++) 
		{
			for (int h = 0; h < slot.GetComponent<SlotControl>().height; h++) 
			{
				foreach (GameObject o in GridControl.instance.customUnwalkablesObjects)
				{
					if (o != null)
					{
						int x = Mathf.RoundToInt(o.transform.position.x);
						int z = Mathf.RoundToInt(o.transform.position.z);
						if (slotX + w == x && slotZ + h == z)
						{
							unwalks += "<unwalkable x=\"" + (x - slotX).ToString() + "\" z=\"" + (z - slotZ).ToString() + "\"/>";
						}
					}
				}
			}
		}
		doc.ChildNodes[0].ChildNodes[4].InnerXml = unwalks;
		string towerArea = string.Empty;
		for (int w = 0; w < slot.GetComponent<SlotControl>().width; w++) 
		{
			for (int h = 0; h < slot.GetComponent<SlotControl>().height; h++) 
			{
				foreach (GameObject o in GridControl.instance.customTowersAreaObjects)
				{
					if (o != null)
					{
						int x = Mathf.RoundToInt(o.transform.position.x);
						int z = Mathf.RoundToInt(o.transform.position.z);
						if (slotX + w == x && slotZ + h == z)
						{
							towerArea += "<tower x=\"" + (x - slotX).ToString() + "\" z=\"" + (z - slotZ).ToString() + "\"/>";
						}
					}
				}
			}
		}
		doc.ChildNodes[0].ChildNodes[5].InnerXml = towerArea;
		save("SlotsSaves/_SLOT_" + name + ".xml", doc.InnerXml);
	}

	/// <summary>
	/// Loads a saved slot, creates it at x,z through CreateSlot and recreates its children at
	/// offsets from that point, parenting each to the slot. When x is -1, a ray from the scene
	/// camera's screen centre takes the first hit on layer 9 within 100 units; x becomes 8 and z
	/// becomes the rounded hit z. If nothing on layer 9 is hit, x and z stay -1 and are passed on
	/// as they are.
	/// </summary>
	public static GameObject loadSlotXml(string name, int x = -1, int z = -1, bool doNotPutIntoArray = false)
	{
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(load("SlotsSaves/_SLOT_" + name + ".xml"));
		int width = int.Parse(doc.ChildNodes[0].ChildNodes[1].InnerText);
		int height = int.Parse(doc.ChildNodes[0].ChildNodes[2].InnerText);
		if (x == -1)
		{
			Ray ray = CameraManager.Instance.sceneCamera.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));
			RaycastHit[] list = Physics.RaycastAll(ray, 100f);
			foreach (RaycastHit hit in list)
			{
				if (hit.collider.gameObject.layer == 9)
				{
					x = 8;
					z = Mathf.RoundToInt(hit.point.z);
					break;
				}
			}
		}
		GameObject slot = ObjectCreationManager.instance.CreateSlot(width, height, x, z, doNotPutIntoArray);
		foreach (XmlNode node in doc.ChildNodes[0].ChildNodes[3])
		{
			// Attributes are read by position; obstacles with only four attributes load with scale
			// 1.
			int id = int.Parse(node.Attributes[0].InnerText);
			int posX = int.Parse(node.Attributes[1].InnerText);
			int posZ = int.Parse(node.Attributes[2].InnerText);
			float rotY = float.Parse(node.Attributes[3].InnerText, System.Globalization.CultureInfo.InvariantCulture);
			float scale = 1f;
			if (node.Attributes.Count > 4) 
			{
				scale = float.Parse(node.Attributes[4].InnerText, System.Globalization.CultureInfo.InvariantCulture);
			}
			GameObject obj = ObjectCreationManager.instance.CreateObstacle(id, posX + x, posZ + z, 0f, rotY, 0f, scale, scale, scale);
			obj.transform.parent = slot.transform;
		}
		foreach (XmlNode node in doc.ChildNodes[0].ChildNodes[4])
		{
			int posX = int.Parse(node.Attributes[0].InnerText);
			int posZ = int.Parse(node.Attributes[1].InnerText);
			// Unwalkable and tower-area markers are also added to GridControl's lists, which is
			// where saveSlotXml looks for them.
			GameObject unwk = (GameObject)ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.unwalkablePrefab, new Vector3(posX + x, 0f, posZ + z), UIAndCreationControl.instance.unwalkablePrefab.transform.rotation);
			GridControl.instance.customUnwalkablesObjects.Add(unwk);
			unwk.transform.parent = slot.transform;
		}
		foreach (XmlNode node in doc.ChildNodes[0].ChildNodes[5])
		{
			int posX = int.Parse(node.Attributes[0].InnerText);
			int posZ = int.Parse(node.Attributes[1].InnerText);
			GameObject towUn = (GameObject)ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.towersAreaPrefab, new Vector3(posX + x, 0f, posZ + z), UIAndCreationControl.instance.towersAreaPrefab.transform.rotation);
			GridControl.instance.customTowersAreaObjects.Add(towUn);
			towUn.transform.parent = slot.transform;
		}
		return slot;
	}

	/// <summary>
	/// For every TextAsset under Resources/SlotsSaves, returns the name stored in the file's first
	/// element, not the asset's file name.
	/// </summary>
	public static List<string> getAllSlotsPrefabsNames() {
		TextAsset[] objects = Resources.LoadAll<TextAsset>("SlotsSaves");
		List<string> names = new List<string>();
		foreach (TextAsset o in objects)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(o.text);
			names.Add(doc.ChildNodes[0].ChildNodes[0].InnerText);
		}
		return names;
	}

	/// <summary>
	/// Counts, per defense name, the grid entries in a saved scenario whose "id" is a defense or
	/// equals 10. It reads the non-alliance "id" key, so alliance files, which use "_gid", yield no
	/// matches. Example: two entries with the same defense id give that name a count of 2.
	/// </summary>
	public static ObmelorDictionary<string, int> GetTurretsFromThisLevel(string fileName) {
		JSONClass json = new JSONClass();
		json = JSON.Parse(load("ScenariosSaves/" + fileName)).AsObject;
		ObmelorDictionary<string, int> dic = new ObmelorDictionary<string, int>();
		foreach (JSONNode i in json["grid"].AsArray) {
			int type = (int)i.AsObject["id"].AsInt;
			if( Tools.IsTheIdDefense(type) || type == 10 ) {
				string name = DefenseEditorManager.getDefenseNameBasedOnID(type);
				if (dic.ContainsKey(name)) {
					dic[name]++;
				} else {
					dic.Add(name, 1);
				}
			}
		}
		return dic;
	}

	/// <summary>
	/// Uses the same filter as GetTurretsFromThisLevel but returns only the total.
	/// </summary>
	public static int GetTurretsNumberThisLevel(string fileName) {
		JSONClass json = new JSONClass();
		json = JSON.Parse(load("ScenariosSaves/" + fileName)).AsObject;
		int number = 0;
		foreach (JSONNode i in json["grid"].AsArray) {
			int type = (int)i.AsObject["id"].AsInt;
			if( Tools.IsTheIdDefense(type) || type == 10 ) {
				number++;
			}
		}
		return number;
	}

	/// <summary>
	/// Like GetTurretsNumberThisLevel, except that id 10 is always excluded and IsTheIdDefense
	/// alone decides the rest.
	/// </summary>
	public static int GetTurretsNumberThisLevelThatCountsForArtifacts(string fileName) {
		JSONClass json = new JSONClass();
		json = JSON.Parse(load("ScenariosSaves/" + fileName)).AsObject;
		int number = 0;
		foreach (JSONNode i in json["grid"].AsArray) {
			int type = (int)i.AsObject["id"].AsInt;
			if( Tools.IsTheIdDefense(type) && type != 10 ) {
				number++;
			}
		}
		return number;
	}

	/// <summary>
	/// Counts grid entries whose "id" equals BUILDING_ENERGY_1.
	/// </summary>
	public static int GetEnergyGeneratorsNumberThisLevel(string fileName) {
		JSONClass json = new JSONClass();
		json = JSON.Parse(load("ScenariosSaves/" + fileName)).AsObject;
		int number = 0;
		foreach (JSONNode i in json["grid"].AsArray) {
			int type = (int)i.AsObject["id"].AsInt;
			if( type == (int)Const.Ids.BUILDING_ENERGY_1 ) {
				number++;
			}
		}
		return number;
	}
	
	/// <summary>
	/// Loads the non-alliance shape with z shifted by moveZ. fileName is not read from Resources
	/// here: "NULL" selects the defence editor JSON in PlayerPrefs, and any other value is parsed
	/// as JSON text. Text starting with "&lt;scenario&gt;" is first converted by
	/// XML_ToJSONTools.XML_ToJSON_BattleMap. With forceAlliance, "NULL" is also parsed as text and
	/// CURRENT_LOADED_LEVEL is left alone.
	/// </summary>
	public static void loadScenarioXmlDefense(string fileName, int moveZ = 0, bool forceAlliance = false)
	{
		if( !forceAlliance && !fileName.Contains("__temp")) { 
			UIAndCreationControl.CURRENT_LOADED_LEVEL = fileName;
		}
		
		GridControl.instance.cleanSceanrio();
		GridControl.instance.gridIDs = new int[6, 30, GridControl.WORLD_HEIGHT];
		GridControl.instance.slotWidthAndHeightIDs = new int[30, GridControl.WORLD_HEIGHT, 2];
		for (int w = 0; w < 30; w++) 
		{
			for (int h = 0; h < GridControl.WORLD_HEIGHT; h++) 
			{
				GridControl.instance.gridIDs[0, w, h] = 777;
			}
		}

		JSONClass json = new JSONClass();
		// On first use, the PlayerPrefs entry is seeded from the ScenariosSaves resource "1a_1".
		if( !forceAlliance && fileName == "NULL" && !PlayerPrefs.HasKey(SaveLoadManager.DEFENCE_EDITOR_SAVE_NAME) ) {
			PlayerPrefs.SetString(SaveLoadManager.DEFENCE_EDITOR_SAVE_NAME, load("ScenariosSaves/" + "1a_1"));
		}
		if( !forceAlliance && fileName == "NULL" ) {
			json = JSON.Parse(PlayerPrefs.GetString(SaveLoadManager.DEFENCE_EDITOR_SAVE_NAME)).AsObject;
		} else {
			if( fileName.StartsWith("<scenario>") ) {
				fileName = XML_ToJSONTools.XML_ToJSON_BattleMap(fileName);
			}
			json = JSON.Parse(fileName).AsObject;
		}
		
		// With forceAlliance, each entry in the default case gets a fresh unique id 1, 2, 3… in
		// JSON order, registered in uniqueIdsList and gridUniqueIDs; titan and 0 entries get none.
		int uniqueMax = 1;
		foreach (JSONNode i in json["grid"].AsArray) 
		{
			int x = (int)i.AsObject["x"].AsInt;
			int z = (int)i.AsObject["z"].AsInt + moveZ;
			int type = (int)i.AsObject["id"].AsInt;

			switch( type ) {
				case 0:
					GridControl.instance.gridIDs[0, x, z] = (int)Const.Ids.DEFENSES_EDITOR_SPAWN_AREA_INVALID;
				break;
				case 11:
				case 12: 
				case 5:

					// Titan ids 5, 11 and 12 are placed only when "ai" is 10000 or more, and the
					// cell then holds the ai value; otherwise the cell stays 777 and the titan is
					// not restored.
					if( i["ai"].AsInt >= 10000 ) {
						GridControl.instance.gridIDs[0,x,z] = i["ai"].AsInt;
					}

				break;
				default:
					if( forceAlliance ) {
						GridControl.instance.gridUniqueIDs[0,x,z] = uniqueMax;
						GridControl.instance.uniqueIdsList.Add( uniqueMax );
						uniqueMax++;
					}
					GridControl.instance.gridIDs[0, x, z] = type;
				break;
			}
		}
		foreach (JSONNode i in json["slots"].AsArray) 
		{
			int width = (int)i.AsObject["w"].AsInt;
			int height = (int)i.AsObject["h"].AsInt;
			int x = (int)i.AsObject["x"].AsInt;
			int z = (int)i.AsObject["z"].AsInt + moveZ;
			GridControl.instance.slotWidthAndHeightIDs[x, z, 0] = width;
			GridControl.instance.slotWidthAndHeightIDs[x, z, 1] = height;
		}

		GridControl.instance.recreateScenario();

		
		foreach (JSONNode i in json["obstacles"].AsArray) 
		{
			int id = (int)i.AsObject["id"].AsInt;
			float x = (float)i.AsObject["x"].AsFloat;
			float z = (float)i.AsObject["z"].AsFloat + moveZ;
			float rotX = (float)i.AsObject["rot"].AsObject["x"].AsFloat;
			float rotY = (float)i.AsObject["rot"].AsObject["y"].AsFloat;
			float rotZ = (float)i.AsObject["rot"].AsObject["z"].AsFloat;
			float scaleX = (float)i.AsObject["scale"].AsObject["x"].AsFloat;
			float scaleY = (float)i.AsObject["scale"].AsObject["y"].AsFloat;
			float scaleZ = (float)i.AsObject["scale"].AsObject["z"].AsFloat;

			ObjectCreationManager.instance.CreateObstacle(id, x, z, rotX, rotY, rotZ, scaleX, scaleY, scaleZ);
		}
	}

	/// <summary>
	/// Loads the non-alliance shape with no z shift. A fileName shorter than 100 characters is
	/// treated as a resource name under ScenariosSaves, and a longer one is parsed as JSON text.
	/// Unless it contains "__temp", the argument becomes CURRENT_LOADED_LEVEL even when it is JSON
	/// text.
	/// </summary>
	public static void loadScenarioXml(string fileName)
	{
		if( !fileName.Contains("__temp")) { 
			UIAndCreationControl.CURRENT_LOADED_LEVEL = fileName;
		}
		
		GridControl.instance.cleanSceanrio();
		GridControl.instance.gridIDs = new int[6, 30, GridControl.WORLD_HEIGHT];
		GridControl.instance.slotWidthAndHeightIDs = new int[30, GridControl.WORLD_HEIGHT, 2];
		for (int w = 0; w < 30; w++) 
		{
			for (int h = 0; h < GridControl.WORLD_HEIGHT; h++) 
			{
				GridControl.instance.gridIDs[0, w, h] = 777;
			}
		}
		JSONClass json = new JSONClass();
		if (fileName.Length < 100) {
			json = JSON.Parse(load("ScenariosSaves/" + fileName)).AsObject;
		} else {
			json = JSON.Parse(fileName).AsObject;
		}
		foreach (JSONNode i in json["grid"].AsArray) 
		{
			int x = (int)i.AsObject["x"].AsInt;
			int z = (int)i.AsObject["z"].AsInt;
			int type = (int)i.AsObject["id"].AsInt;
			switch( type ) {
				case 0:
					GridControl.instance.gridIDs[0,x,z] = (int)Const.Ids.DEFENSES_EDITOR_SPAWN_AREA_INVALID;
				break;
				case 11:
				case 12: 
				case 5:
					if( i["ai"].AsInt >= 10000 ) {

						GridControl.instance.gridIDs[0,x,z] = i["ai"].AsInt;
					}
				break;
				default:
					GridControl.instance.gridIDs[0,x,z] = type;
				break;
			}
		}

		foreach (JSONNode i in json["slots"].AsArray) 
		{
			int width = (int)i.AsObject["w"].AsInt;
			int height = (int)i.AsObject["h"].AsInt;
			int x = (int)i.AsObject["x"].AsInt;
			int z = (int)i.AsObject["z"].AsInt;
			GridControl.instance.slotWidthAndHeightIDs[x, z, 0] = width;
			GridControl.instance.slotWidthAndHeightIDs[x, z, 1] = height;
		}

		GridControl.instance.recreateScenario();

		
		foreach (JSONNode i in json["obstacles"].AsArray) 
		{
			int id = (int)i.AsObject["id"].AsInt;
			float x = (float)i.AsObject["x"].AsFloat;
			float z = (float)i.AsObject["z"].AsFloat;
			float rotX = (float)i.AsObject["rot"].AsObject["x"].AsFloat;
			float rotY = (float)i.AsObject["rot"].AsObject["y"].AsFloat;
			float rotZ = (float)i.AsObject["rot"].AsObject["z"].AsFloat;
			float scaleX = (float)i.AsObject["scale"].AsObject["x"].AsFloat;
			float scaleY = (float)i.AsObject["scale"].AsObject["y"].AsFloat;
			float scaleZ = (float)i.AsObject["scale"].AsObject["z"].AsFloat;

			ObjectCreationManager.instance.CreateObstacle(id, x, z, rotX, rotY, rotZ, scaleX, scaleY, scaleZ);
		}
	}

	/// <summary>
	/// Lists TextAssets under Resources/ScenariosSaves by asset name and skips names containing
	/// ".meta" or "__temp", which hides temporary saves.
	/// </summary>
	public static List<string> getAllScenariosSavesFileNames() {
		List<string> names = new List<string>();

		TextAsset[] objects = Resources.LoadAll<TextAsset>("ScenariosSaves");

		foreach (TextAsset o in objects)
		{
			if (!o.name.Contains(".meta") && !o.name.Contains("__temp") ) {
				names.Add(o.name);
			}
		}
		return names;
	}

	/// <summary>
	/// The path is relative to the process working directory.
	/// </summary>
	public static void Delete(string nameOfFile) {
		FileInfo deleteFile = new FileInfo("./Assets/Resources/" + nameOfFile);
		deleteFile.Delete();
	}

	/// <summary>
	/// Overwrites Assets/Resources/&lt;nameOfFile&gt; relative to the working directory, deleting
	/// any existing file first and then recreating it. The folder must already exist, because
	/// FileInfo.CreateText does not create directories.
	/// </summary>
	public static void save(string nameOfFile, string data)
	{
		StreamWriter w;
		FileInfo f = new FileInfo("./Assets/Resources/" + nameOfFile);
		if (!f.Exists)
		{
			w = f.CreateText();
		}
		else
		{
			f.Delete();
			w = f.CreateText();
		}
		w.Write(data);
		w.Close();
	}

	/// <summary>
	/// Both names are given without an extension and get ".json" appended. File.Move throws if the
	/// target already exists.
	/// </summary>
	public static void Rename(string nameOfFile, string newNameOfFile) {
		File.Move ("Assets/Resources/ScenariosSaves/" + nameOfFile + ".json", "Assets/Resources/ScenariosSaves/" + newNameOfFile + ".json");
	}
	
	/// <summary>
	/// Resources.Load takes paths without extensions, hence the stripping of ".json" and ".xml";
	/// every occurrence is removed, not only a trailing one. A missing resource makes
	/// Resources.Load return null, so reading text then throws NullReferenceException.
	/// </summary>
	public static string load(string nameOfFile)
	{
		nameOfFile = nameOfFile.Replace(".json", string.Empty).Replace(".xml", string.Empty);
		TextAsset o = (TextAsset)Resources.Load(nameOfFile);
		string data = o.text;
		return data;
	}
}
