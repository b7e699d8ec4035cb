/*
 * Panel for one titan class. Start hides the melee arm button for RANGED and sets the localized
 * title, and Init shows how many titans of that class the player owns.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForgeClassPanel : MonoBehaviour
{
	public TitanClass titanClass;
	public Text lblTitle;
	public GameObject bodyButton;
	public GameObject legsButton;
	public GameObject armRangedButton;
	public GameObject armMeleeButton;
	public Text lblTitanCounter;
	public Text lblAbleToBuild;
	
	void Start ()
	{
		armMeleeButton.SetActive (!(titanClass == TitanClass.RANGED));
		lblTitle.text = LocalizationManager.Instance.GetText (titanClass);
	}

	public void Init ()
	{
		lblTitanCounter.text = PlayerManager.Instance.player.GetTitans (titanClass).Count.ToString ();
	}

	void Update ()
	{
	}
}
