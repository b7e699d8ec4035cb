using UnityEngine;
using UnityEngine.UI;

// The wonder in the middle of the wars map: locked while the alliances gather flags, then coloured by who holds it or is attacking or repairing it, with the button to attack it (its owner edits its defense).
public class WonderCountry : MonoBehaviour
{
	public Image ground;
	public Button btnAttack;

	AllianceWarMapManager controller;

	public void Init(bool stage01, AllianceWarMapManager aController, string status = "")
	{
		controller = aController;
		ground.gameObject.SetActive(!stage01);
		ground.color = status == "attack" ? controller.attackingColor : status == "edit" ? controller.reparingColor : controller.PlayerIsWonderOwner ? controller.homeColor : controller.ownerColor;
		btnAttack.gameObject.SetActive(!stage01 && status == string.Empty);
	}

	public void AttackPressed()
	{
		controller.AttackWonder();
	}
}
