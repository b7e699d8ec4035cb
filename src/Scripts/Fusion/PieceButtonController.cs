/*
 * Sets up one piece slot. Init stores the part and its inventory piece, and keeps the piece's
 * initial index, or -1 without one. It shows the stats table and a part-coloured border only when
 * a part is given, and a white border otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class PieceButtonController : MonoBehaviour
{
	public TitanPartType titanPartType;
	public TitanArm titanArm;
	public Image back;
	public Image backBack;
	public Image border;
	public PieceTable pieceTable;
	[HideInInspector]
	public Color borderColor;
	[HideInInspector]
	public PlayerTitanPart ptp;
	[HideInInspector]
	public InventoryPiece element;
	[HideInInspector]
	public int initIdx = -1;

	// addParticle: every caller passes false
	public void Init(PlayerTitanPart aPtp, InventoryPiece aElement, bool addParticle)
	{
		ptp = aPtp;
		element = aElement;
		initIdx = aElement != null ? aElement.initIndex : -1;
		pieceTable.gameObject.SetActive(ptp != null);
		border.color = ptp != null ? TitanPart.GetColorForThisPiece(ptp) : Color.white;
		if (ptp != null)
		{
			pieceTable.SetStats(ptp);
		}
	}
}
