/*
 * Step that hands a named scene object to the tutorial manager as the button to press, either now
 * or after the step's delay. RealStart retries every 0.3 seconds until GameObject.Find locates the
 * object, and it freezes time when the step pauses the game.
 */
using SimpleJSON;
using UnityEngine;

	public class TutorialStepAutomaticClick : TutorialStep
	{
		public GameObject obj;

		public TutorialStepAutomaticClick(int id, string nameValue, JSONClass dataValuesValue) : base(id, nameValue, dataValuesValue)
		{
			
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
			// With no object key, or an empty name, obj keeps whatever it already held, and the
			// step only handles pausing.
			if(_dataValues["object"] != null && !string.IsNullOrEmpty(_dataValues["object"].Value))
			{
				obj = GameObject.Find(_dataValues["object"].Value);

				if(obj == null)
				{
					Debug.Log("Not found... " + _dataValues["object"].Value);
					TutorialManager.instance.DelayedCall(RealStart, 0.3f);
					return;
				}
			}

			if(obj != null)
			{
				TutorialManager.instance.SetTheButtonThroughAutomatic(obj);
			}

			if(pause)
			{
				Time.timeScale = 0;
			}
		}

		public override void CallStartDelayed ()
		{
			TutorialManager.instance.DelayedCall(RealStart, delay);
		}
	}
