	/*
	 * Unblocks both the UI blocker and 3D input, then polls every 0.2 s until MoveTargetControl
	 * reports the doors attacked and advances the tutorial.
	 */
	using UnityEngine;
	using SimpleJSON;


	public class TutorialStepWaitTillAttackDoors : TutorialStepWait {

		public TutorialStepWaitTillAttackDoors(int id, string nameValue, JSONClass dataValuesValue)
			: base(id, nameValue, dataValuesValue)
		{

		}

		public override void Start()
		{	
			RealStart();
		}	
		public override void RealStart() {
			TutorialManager.instance.blocker.SetActive(false);
			TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
			TutorialManager.instance.block3dActions = false;
			TutorialManager.instance.BlockerBattle.SetActive(false);
			if (this.pause == true)
				Time.timeScale = 0;
		}

		public void CheckIfCondtionZ() {
			CheckIfCondtion();
		}
		public override bool CheckIfCondtion() {
			
			// On success nothing is rescheduled, and doorsAttacked is left as it is.
			if (MoveTargetControl.instance.doorsAttacked)
			{
				doNotCallDelay = true;
				_Condition = true;
				return true;
			}
			TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
			return false;
		}

		public override void CallStartDelayed() {
			TutorialManager.instance.DelayedCall(RealStart, delay);
		}
	}	
