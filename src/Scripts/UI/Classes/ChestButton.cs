/*
 * Toggles the PvP loot chest popup and swaps its own sprite between open and closed. On Start it
 * draws, from the shared PvP seed, the enemy pieces and artifacts that can be stolen. It hides
 * itself when there is no enemy or nothing to steal. The same lists are handed to the popup each
 * time it opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ChestButton : MonoBehaviour
{
	public Image myImage;
	public Sprite open;
	public Sprite closed;
	
	List<PlayerTitanPart> _piecesToSteal;
	List<Artifact> _artifactsToSteal;

	void Start()
	{
		EnemyPlayer enemyPlayer = GlobalVariables.PvP.ENEMY_PLAYER;
		if (enemyPlayer == null)
		{
			gameObject.SetActive(false);
			return;
		}
		
		// One seed is passed by ref through both draws, so the artifact draw starts from whatever
		// seed the piece draw leaves behind; swapping the two calls would change the results.
		uint seed = (uint)GlobalVariables.PvP.RANDOM_SEED;
		
		_piecesToSteal = enemyPlayer.GetNumberOfRandomPieces(GlobalVariables.PvP.PIECES, ref seed);
		_artifactsToSteal = enemyPlayer.GetNumberOfRandomArtifacts(GlobalVariables.PvP.ARTIFACTS, ref seed);

		if ((_piecesToSteal.Count + _artifactsToSteal.Count) == 0)
		{
			gameObject.SetActive(false);
			return;
		}
	}

	void OnDestroy()
	{
		CleanUpUtils.CleanUp(ref _piecesToSteal);
		CleanUpUtils.CleanUp(ref _artifactsToSteal);
		CleanUpUtils.CleanUp(ref myImage);
		open = null;
		closed = null;
	}

	public void ChestPressed()
	{
		// The popup's new active state decides the sprite, the click sound and whether the popup
		// is initialized.
		UIManager.instance.pvpChestPopupControl.gameObject.SetActive(!UIManager.instance.pvpChestPopupControl.gameObject.activeSelf);
		
		if (UIManager.instance.pvpChestPopupControl.gameObject.activeSelf)
		{
			myImage.sprite = open;
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
			UIManager.instance.pvpChestPopupControl.Init(_piecesToSteal, _artifactsToSteal);
		}
		else
		{
			myImage.sprite = closed;
			SoundManager.instance.PlayClick(ButtonClicks.BACK);
		}
	}
}
