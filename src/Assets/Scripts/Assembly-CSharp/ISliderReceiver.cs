/// <summary>
/// Receives piece placements, plus drag-end and press events that return a bool.
/// </summary>
public interface ISliderReceiver
{
	void SetPiece(TitanPartType titanPartType, TitanArm arm, PlayerTitanPart ptp, InventoryPiece element, bool addParticle);

	bool EndPieceDrag(InventoryPiece gameObject);
	bool PiecePressed(InventoryPiece pieceSlideController);
}
