/*
 * Step that hands camera dragging to the player. RealStart turns on the input blocker, lifts the
 * camera-drag block and asks the manager to start the finger-drag hint, optionally freezing time.
 * It does not advance by itself; CallWhenFinished moves to the next step when it is called.
 */
using SimpleJSON;
using UnityEngine;

	public class TutorialStepDragCamera : TutorialStep
	{
		private float _target;

		public TutorialStepDragCamera(int id, string nameValue, JSONClass dataValuesValue) : base(id, nameValue, dataValuesValue)
		{
			_target = dataValuesValue["poz_z"].AsFloat;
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
			TutorialManager.instance.blocker.SetActive(true);

			if(pause)
			{
				Time.timeScale = 0;
			}

			TutorialManager.instance.blockCameraDrag = false;
			TutorialManager.instance.InitFingerDrag();
		}

		public void CallWhenFinished()
		{
			TutorialManager.instance.GoToNextStep();
		}

		public override void CallStartDelayed ()
		{
			TutorialManager.instance.DelayedCall(RealStart, delay);
		}
	}
