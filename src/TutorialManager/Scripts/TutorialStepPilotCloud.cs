/*
 * Step that shows a speech bubble above a titan on the grid, spoken by that titan's pilot. An
 * optional nested "touch_screen" object becomes a touch step that is passed to the bubble. An
 * optional "automatic_value" makes the step advance on its own after that many seconds.
 */
using SimpleJSON;
using UnityEngine;

	public class TutorialStepPilotCloud : TutorialStep
	{
		public int titanId;
		public string speachText;

		private TutorialStepTouchScreen _touchStep;
		private float _automaticSkipValue = 0f;

		public TutorialStepPilotCloud(int id, string nameValue, JSONClass dataValuesValue) : base(id, nameValue, dataValuesValue)
		{
			// titan_id is one-based: id 1 reads ALL_TITANS_ON_GRID[0].
			titanId = dataValuesValue["titan_id"].AsInt;
			speachText = dataValuesValue["speach_text"].Value;
			JSONClass touchScreenData = dataValuesValue["touch_screen"].AsObject;
			_automaticSkipValue = dataValuesValue.ContainsKey("automatic_value") ? dataValuesValue["automatic_value"].AsFloat : 0f;

			if(touchScreenData != null)
			{
				_touchStep = new TutorialStepTouchScreen(-1, "touch_screen", touchScreenData);
			}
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

			if(pause)
			{
				Time.timeScale = 0;
			}

			BattleObject titan = ObjectCreationManager.ALL_TITANS_ON_GRID[titanId-1];
			string pilotName = titan.titansPilotComponent.myPilot.name;

			// The sixth argument is true when either a skip timer or a touch step is configured;
			// for example, automatic_value 2 with no touch_screen still passes true.
			PilotBubbleControl.instance.initBubble(pilotName, titan.obj, true, speachText, _touchStep, _automaticSkipValue != 0 || _touchStep != null, false);

			// automatic_value is a delay in seconds; a value of 0, or no key, schedules nothing
			// here.
			if(_automaticSkipValue != 0) //Automatically continue with this system.
			{
				TutorialManager.instance.DelayedCall(TutorialManager.instance.GoToNextStep, _automaticSkipValue);
			}
		}

		public override void ClearDependencies ()
		{
			// Forwards cleanup to the nested touch step that this step's constructor created.
			if(_touchStep != null)
			{
				_touchStep.ClearDependencies();
			}
		}

		public override void CallStartDelayed ()
		{
			TutorialManager.instance.DelayedCall(RealStart, delay);
		}
	}
