/*
 * Holds the card that the chest popup initializes to show one titan piece.
 */
using UnityEngine;

public class PieceChestIcon : MonoBehaviour
{
	public CardPiece card;
}
