/*
 * Shows one info panel at a time inside a shared container. Each InfoPanelType maps to one
 * assigned GameObject. ShowMenu activates the container and the mapped panel and remembers the
 * panel in current; HideMenu deactivates both and forgets it. The static instance is set in Start
 * and cleared on destroy only if it still points to this object.
 */
using UnityEngine;

public class InfoPanelManager : MonoBehaviour
{
	public GameObject mainMenu;
	public GameObject forgeNomal;
	public GameObject forgeClaimOnePiece;
	public GameObject forgeClaimThreePieces;
	public GameObject assemblerNormal;
	public GameObject assemblerSelectingPiece;
	public GameObject assemblerAssembling;
	public GameObject assemblerClaim;
	public GameObject extractorUranium;
	public GameObject extractorTitanium;
	public GameObject fuseBaseNotSelected;
	public GameObject fuseBaseSelected;
	public GameObject fuseArtifacts;
	public GameObject hangarNormal;
	public GameObject hangarDetailStats;
	public GameObject hangarDetailSkills;
	public GameObject hangarDetailPieces;

	/// <summary>
	/// Panel last shown; HideMenu relies on it being set.
	/// </summary>
	public GameObject current;
	public GameObject all;

	public static InfoPanelManager instance;

	void OnDestroy()
	{
		// References are dropped so the destroyed component keeps no scene objects alive.
		mainMenu = null;
		forgeNomal = null;
		forgeClaimOnePiece = null;
		forgeClaimThreePieces = null;
		assemblerNormal = null;
		assemblerSelectingPiece = null;
		assemblerAssembling = null;
		assemblerClaim = null;
		extractorUranium = null;
		extractorTitanium = null;
		fuseBaseNotSelected = null;
		fuseBaseSelected = null;
		fuseArtifacts = null;
		hangarNormal = null;
		hangarDetailStats = null;
		hangarDetailSkills = null;
		hangarDetailPieces = null;
		current = null;
		all = null;
		// The check leaves a newer instance registered if one has replaced this one.
		if (instance == this)
		{
			instance = null;
		}
	}

	void Start()
	{
		instance = this;
	}

	public void ShowMenu(MenuPanelController controller)
	{
		// A null controller does nothing; otherwise the controller picks the panel type.
		if (controller != null)
		{
			ShowMenu(controller.GetInfoPanelType());
		}
	}

	public void ShowMenu(InfoPanelType type)
	{
		// The container is activated before a panel is chosen, so it shows even when the type maps
		// to no panel.
		all.gameObject.SetActive(true);
		// The panel previously in current is not deactivated here, and a type with no case leaves
		// current unchanged, so the earlier panel is activated again.
		switch (type)
		{
		case InfoPanelType.MAIN_MENU:
			current = mainMenu;
			break;
		case InfoPanelType.FORGE_NORMAL:
			current = forgeNomal;
			break;
		case InfoPanelType.FORGE_CLAIM_ONE_PIECE:
			current = forgeClaimOnePiece;
			break;
		case InfoPanelType.FORGE_CLAIM_THREE_PIECES:
			current = forgeClaimThreePieces;
			break;
		case InfoPanelType.ASSEMBLER_NORMAL:
			current = assemblerNormal;
			break;
		case InfoPanelType.ASSEMBLER_SELECTING_PIECE:
			current = assemblerSelectingPiece;
			break;
		case InfoPanelType.ASSEMBLER_ASSEMBLING:
			current = assemblerAssembling;
			break;
		case InfoPanelType.ASSEMBLER_CLAIM:
			current = assemblerClaim;
			break;
		case InfoPanelType.EXTRACTOR_URANIUM:
			current = extractorUranium;
			break;
		case InfoPanelType.EXTRACTOR_TITANIUM:
			current = extractorTitanium;
			break;
		case InfoPanelType.FUSE_BASE_SELECTED:
			current = fuseBaseSelected;
			break;
		case InfoPanelType.FUSE_BASE_NOT_SELECTED:
			current = fuseBaseNotSelected;
			break;
		case InfoPanelType.FUSE_ARTIFACTS:
			current = fuseArtifacts;
			break;
		case InfoPanelType.HANGAR_NORMAL:
			current = hangarNormal;
			break;
		case InfoPanelType.HANGAR_DETAIL_STATS:
			current = hangarDetailStats;
			break;
		case InfoPanelType.HANGAR_DETAIL_SKILLS:
			current = hangarDetailSkills;
			break;
		case InfoPanelType.HANGAR_DETAIL_PIECES:
			current = hangarDetailPieces;
			break;
		}
		// Skips activation when the chosen field was left unassigned.
		if (current != null)
		{
			current.SetActive(true);
		}
	}

	public void HideMenu()
	{
		// Expects ShowMenu to have set current; clearing it afterwards means the next ShowMenu
		// starts with no panel remembered.
		current.SetActive(false);
		all.gameObject.SetActive(false);
		current = null;
	}
}
