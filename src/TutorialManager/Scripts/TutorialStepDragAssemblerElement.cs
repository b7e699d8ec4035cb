/*
 * Step that shows a finger dragging toward an assembler slot for a titan part. The constructor
 * maps part_type to a TitanPartType, storing "any" as COUNT, and reads the arrow settings.
 * RealStart retries every 0.3 seconds until the assembler panel exists. It then finds the piece
 * buttons by object name, picks the destination slot for the part type, and starts the drag finger
 * and, if enabled, the arrow.
 */
using SimpleJSON;
using UnityEngine;

	public class TutorialStepDragAssemblerElement : TutorialStep
	{
		public Arrow arrow;
		private TitanPartType _partType;

		public TutorialStepDragAssemblerElement(int id, string nameValue, JSONClass dataValuesValue) : base(id, nameValue, dataValuesValue)
		{
			// An unrecognised part_type leaves _partType at its default value.
			switch(dataValuesValue["part_type"].Value)
			{
				case "body":
					_partType = TitanPartType.BODY;
					break;

				case "arm":
					_partType = TitanPartType.ARM;
					break;

				case "legs":
					_partType = TitanPartType.LEGS;
					break;

				case "any":
					_partType = TitanPartType.COUNT;
					break;
			}

			arrow = new Arrow(dataValuesValue["arrow"].AsObject);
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
			if(MainMenuController.Instance.GetAssemblerPanel() == null)
			{
				TutorialManager.instance.DelayedCall(RealStart, 0.3f);
				return;
			}

			// Passing true includes inactive children, so buttons on hidden pieces are found too.
			var inputComponents = MainMenuController.Instance.GetAssemblerPanel().transform.GetComponentsInChildren<PieceButtonController>(true);
			GameObject bodyGO = null;
			GameObject leftGO = null;
			GameObject rigthGO = null;
			GameObject legsGO = null;

			// Buttons are recognised only by these exact object names; if a name occurs more than
			// once, the last match found wins.
			foreach(var go in inputComponents)
			{
				if(go.gameObject.name == "BodyPiece")
				{
					bodyGO = go.gameObject;
				}
				else if(go.gameObject.name == "RightPiece")
				{
					rigthGO = go.gameObject;
				}
				else if(go.gameObject.name == "LeftArm")
				{
					leftGO = go.gameObject;
				}
				else if(go.gameObject.name == "LegsPiece")
				{
					legsGO = go.gameObject;
				}
			}

			var gameObjects = new GameObject[]{bodyGO, rigthGO, leftGO, legsGO};
			GameObject pointToTakeAway = null;
			GameObject pointToGO = null;

			TutorialManager.instance.SetTheButtonThrough(pointToTakeAway.transform, Vector2.zero, true, false);

			switch(_partType)
			{
				case TitanPartType.BODY:
					pointToGO = bodyGO;
					break;

				case TitanPartType.ARM:
					// The right piece is the target unless it already holds an element, in which
					// case the left arm is used instead.
					pointToGO = rigthGO;

					if(pointToGO.GetComponent<PieceButtonController>().element != null)
					{
						pointToGO = leftGO;
					}
					break;

				case TitanPartType.LEGS:
					pointToGO = legsGO;
					break;

				// Unlike the other cases, this searches the scene for the fuse buttons and takes
				// the first one whose ptp is null. The order checked is body, left, right, legs.
				case TitanPartType.COUNT:
					// In case is any, only return the parts with no elements added.
					GameObject pieceGO = GameObject.Find("BodyPieceButtonFuse");
					PieceButtonController pieceController = pieceGO.GetComponent<PieceButtonController>();

					if(pieceController.ptp == null)
					{
						pointToGO = pieceGO;
					}
					else
					{
						pieceGO = GameObject.Find("LeftPieceButtonFuse");
						pieceController = pieceGO.GetComponent<PieceButtonController>();

						if(pieceController.ptp == null)
						{
							pointToGO = pieceGO;
						}
						else
						{
							pieceGO = GameObject.Find("RightPieceButtonFuse");
							pieceController = pieceGO.GetComponent<PieceButtonController>();

							if(pieceController.ptp == null)
							{
								pointToGO = pieceGO;
							}
							else
							{
								pieceGO = GameObject.Find("LegsPieceButtonFuse");
								pieceController = pieceGO.GetComponent<PieceButtonController>();

								if(pieceController.ptp == null)
								{
									pointToGO = pieceGO;
								}
							}
						}
					}
					break;
			}

			TutorialManager.instance.finger.SetActive(true);
			// Both ends of the drag are converted from world positions to screen positions with
			// the same helper and the same second argument.
			TutorialManager.instance.dragFingerControl.Init(Tools.GetScreenPositionFromWorldPosition(pointToTakeAway.transform.position, 0), Tools.GetScreenPositionFromWorldPosition(pointToGO.transform.position, 0));

			// The arrow is shown only when the step's arrow data enables it, and it is placed at
			// the drag source.
			if(arrow.enabled)
			{
				TutorialManager.instance.arrowControl.gameObject.SetActive(true);

				if(pointToTakeAway != null)
				{
					TutorialManager.instance.arrowControl.Init(Tools.GetScreenPositionFromWorldPosition(pointToTakeAway.transform.position, 0), arrow, false, false, pointToTakeAway);
				}
			}
		}

		public override void CallStartDelayed ()
		{
			TutorialManager.instance.DelayedCall(RealStart, delay);
		}
	}
