/*
 * Base class for a tutorial step. The constructor copies the flags shared by all steps from the
 * step's JSON and keeps that JSON for subclasses. The subclasses override Start, CallStartDelayed
 * and ClearDependencies to do the actual work; the base versions do nothing.
 */
using SimpleJSON;
using UnityEngine;

	public class TutorialStep
	{

		public int id;
		public string name;
		public float delay = 0;
		public bool pause = false;
		public bool activatedManually = false;
		public bool block_all_3d = false;
		public bool justTap = false;
		public bool lastStepInScene = false;
		public bool isContextualCheckpoint = false;

		protected JSONClass _dataValues;

		public TutorialStep(int idValue, string nameValue, JSONClass dataValuesValue)
		{
			id = idValue;
			name = nameValue;

			delay = dataValuesValue["delay"].AsFloat;
			pause = dataValuesValue["pauses_game"].AsBool;
			block_all_3d = dataValuesValue["block_all_3d"].AsBool;
			justTap = dataValuesValue["just_tap"].AsBool;
			// These two keys are checked explicitly and default to false when absent.
			lastStepInScene = dataValuesValue.ContainsKey("lastStepInScene") ? dataValuesValue["lastStepInScene"].AsBool : false;
			isContextualCheckpoint = dataValuesValue.ContainsKey("isContextualCheckpoint") ? dataValuesValue["isContextualCheckpoint"].AsBool : false;
			// Kept so that subclasses can read their own keys later, at start time.
			_dataValues = dataValuesValue;
		}

		public virtual void Start ()
		{
		}

		public virtual void CallStartDelayed ()
		{
			
		}

		public virtual void ClearDependencies()
		{
			
		}
	}
