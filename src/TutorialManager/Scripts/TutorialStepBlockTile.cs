/*
 * Step that edits the tutorial manager's shared list of blocked grid tiles and then advances at
 * once. The constructor reads "block" and "unblock" arrays of {x, y} entries and skips any entry
 * without x. RealStart replaces the manager's list with the block list if that list is non-empty.
 * It then removes tiles whose coordinates match the unblock list.
 */
using SimpleJSON;
using UnityEngine;
using System.Collections.Generic;

	public class TutorialStepBlockTile : TutorialStep
	{
		public List<int[]> blockTiles;
		public List<int[]> unblockTiles;

		public TutorialStepBlockTile(int id, string nameValue, JSONClass dataValuesValue) : base(id, nameValue, dataValuesValue)
		{
			blockTiles = new List<int[]>();
			foreach(var tile in dataValuesValue["block"].AsArray)
			{
				if(tile.AsObject.ContainsKey("x"))
				{
					int[] fromTile = new int[]{tile.AsObject["x"].AsInt, tile.AsObject["y"].AsInt};
					blockTiles.Add(fromTile);
				}
			}

			unblockTiles = new List<int[]>();
			foreach(var tile in dataValuesValue["unblock"].AsArray)
			{
				if(tile.AsObject.ContainsKey("x"))
				{
					int[] fromTile = new int[]{tile.AsObject["x"].AsInt, tile.AsObject["y"].AsInt};
					unblockTiles.Add(fromTile);
				}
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
			if(pause)
			{
				Time.timeScale = 0;
			}

			if(blockTiles.Count > 0)
			{
				// The manager now shares this same list instance, so the removals below also
				// change blockTiles here.
				TutorialManager.instance.blockTiles = blockTiles;
			}

			if(unblockTiles.Count > 0)
			{
				// Matches are collected first because removing from a list while enumerating it
				// with foreach throws. Example: blocked [(1,2),(3,4)] with unblock [(3,4)] leaves
				// [(1,2)].
				List<int[]> toRemove = new List<int[]>();

				foreach(int[] tile in TutorialManager.instance.blockTiles)
				{
					foreach(int[] tileRemove in unblockTiles)
					{
						if(tile[0] == tileRemove[0] && tile[1] == tileRemove[1])
						{
							toRemove.Add(tile);
						}
					}
				}

				foreach(int[] tile in toRemove)
				{
					TutorialManager.instance.blockTiles.Remove(tile);
				}
			}

			// Advances straight away, without waiting for any input.
			TutorialManager.instance.GoToNextStep();
		}

		public override void CallStartDelayed ()
		{
			TutorialManager.instance.DelayedCall(RealStart, delay);
		}
	}
