/*
 * Step that moves the camera and advances when the camera reports it has finished. RealStart turns
 * on the input blocker outside battle tutorials and lifts the battle blocker and the 3D block. It
 * then reads "pos". If the first entry parses as an integer, the camera moves to that tile;
 * otherwise each entry is treated as an object name to look up.
 */
using SimpleJSON;
using UnityEngine;
using System.Collections.Generic;

	public class TutorialStepCameraMove : TutorialStep
	{
		private List<GameObject> _targets;
		private float _speed;

		public TutorialStepCameraMove(int id, string nameValue, JSONClass dataValuesValue) : base(id, nameValue, dataValuesValue)
		{
			_targets = new List<GameObject>();
			_speed = dataValuesValue["speed"].AsFloat;
		}

		public override void Start ()
		{
			base.Start ();

			if(delay > 0)
			{
				CallStartDelayed();
			}
			else
			{
				RealStart();
			}
		}

		public virtual void RealStart()
		{
			if(TutorialManager.instance.activeBattleTutorial == 0)
			{
				TutorialManager.instance.blocker.SetActive(true);
			}

			if(TutorialManager.instance.BlockerBattle != null)
			{
				TutorialManager.instance.BlockerBattle.SetActive(false);
			}
			TutorialManager.instance.block3dActions = false;

			if(pause)
			{
				Time.timeScale = 0;
			}

			var posField = _dataValues["pos"].AsArray;
			int tileId = 0;

			// Only the first entry is tested: ["12"] moves to tile 12, while ["Gate"] goes on to
			// the name lookup.
			if(int.TryParse(posField[0].Value, out tileId))
			{
				CameraControl.instance.MoveToTarget(tileId, CallWhenFinished);

				return;
			}

			foreach(var posItem in posField)
			{
				Debug.Log("Looking for object: " + posItem.Value + "...");
				GameObject posGameObject = GameObject.Find(posItem.Value);

				// A missing object restarts the whole of RealStart after 0.3 seconds, including
				// the blocker and pause settings above.
				if(posGameObject == null)
				{
					Debug.Log("Not found...");
					TutorialManager.instance.DelayedCall(RealStart, 0.3f);
					return;
				}

				_targets.Add(posGameObject);
			}

			CameraControl.instance.SetTutorialValues(_speed, CallWhenFinished);
		}

		/// <summary>
		/// Passed to the camera as its completion callback; this is what advances the tutorial.
		/// </summary>
		public void CallWhenFinished()
		{
			TutorialManager.instance.GoToNextStep();
		}

		public override void CallStartDelayed ()
		{
			TutorialManager.instance.DelayedCall(RealStart, delay);
		}
	}
