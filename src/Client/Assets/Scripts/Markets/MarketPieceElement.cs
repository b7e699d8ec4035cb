/*
 * Shows one titan part offer as a card inside the buy popup. Init builds the part from catalog
 * JSON and keeps it, so that Bought can tint the glow with that part's colour before fading it.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class MarketPieceElement : MonoBehaviour
{
    // Public - Unity
    public FullCardPiece PieceCard;
    public GameObject Glow;

    // Private
    PlayerTitanPart _piece;

    void OnDestroy()
    {
        PieceCard = null;
        Glow = null;
    }

    public void Init(JSONClass objPiece)
    {
        // The part is kept in _piece because Bought needs it for the glow colour.
        _piece = PlayerTitanPart.CreateFromTitanJSON(objPiece, false);
        Glow.SetActive(false);
        PieceCard.Init(_piece,
            null,
            false, //can click
            false, // show dust
            0.3f,//scale
            0f); //default dust
    }

    public void Bought()
    {
        Glow.SetActive(true);
        GlowSprite aux = Glow.GetComponent<GlowSprite>();
        // The glow colour is taken from TitanPart's colour for this part.
        aux.SetColor(TitanPart.GetColorForThisPiece(_piece));

        CanvasGroupFader fader = Glow.GetComponent<CanvasGroupFader>();
        StartCoroutine(fader.StartFade(1f, 0f, 1f, 0f));
    }
}
