/*
 * Step that, now or after its delay, asks the tutorial manager to start the planet show. It reads
 * no keys of its own and does not advance by itself.
 */
using SimpleJSON;
using UnityEngine;

	public class TutorialStepShowPlanet : TutorialStep
	{

		public TutorialStepShowPlanet(int id, string nameValue, JSONClass dataValuesValue) : base(id, nameValue, dataValuesValue)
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
			TutorialManager.instance.StartPlanetShow();
		}

		public override void CallStartDelayed ()
		{
			TutorialManager.instance.DelayedCall(RealStart, delay);
		}
	}
