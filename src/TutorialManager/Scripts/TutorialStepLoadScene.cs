/*
 * Step that loads another scene behind the loading panel. RealStart registers a callback and shows
 * the panel. Once the panel reports completion, the callback unpauses the game, resets the time
 * scale and loads the scene named by the step's "name" key.
 */
using SimpleJSON;
using UnityEngine;

	public class TutorialStepLoadScene : TutorialStep
	{
		private string _sceneName;

		public TutorialStepLoadScene(int id, string nameValue, JSONClass dataValuesValue) : base(id, nameValue, dataValuesValue)
		{
			_sceneName = dataValuesValue["name"].Value;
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
			UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
			UILoadingPanelControl.instance.showHide(true);

		}

		private void onCompletedLoadingScreen()
		{
			UILoadingPanelControl.SHOW_ON_LOAD = true;
			GlobalVariables.PAUSE =false;
			// Time.timeScale persists across scene loads, so a 0 set by a pausing step would
			// otherwise carry into the new scene.
			Time.timeScale=1;
			ConnectionManager.Instance.LoadLevelWithIndicator(_sceneName);
}

		public override void CallStartDelayed ()
		{
			TutorialManager.instance.DelayedCall(RealStart, delay);
		}
	}
