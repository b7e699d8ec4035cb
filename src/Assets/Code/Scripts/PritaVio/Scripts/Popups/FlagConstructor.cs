/*
 * Draws a flag in the UI from a FlagAlliance. It colours one Image with the base colour and gives
 * two others the pattern and symbol sprites, each tinted from the shared flag colour table.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagConstructor : MonoBehaviour
{

    #region CLEANUP
    void OnDestroy()
    {
        CleanUpUtils.CleanUp(ref color);
        CleanUpUtils.CleanUp(ref backSymbol);
        CleanUpUtils.CleanUp(ref frontSymbol);
        
    }

    #endregion

    public Image color;
    public Image backSymbol;
    public Image frontSymbol;

    public void Init(FlagAlliance fa)
    {
        // All three colour indices at zero are treated as unset and replaced with fixed defaults.
        // These are written into the passed object, so the caller's flag changes too.
        if (fa.color == 0 && fa.backPaternColor == 0 && fa.frontSymbolColor == 0)
        {
            fa.color = 12;
            fa.backPaternColor = 3;
            fa.frontSymbolColor = 8;
        }

        color.color = SharedImagesManagerEx.Instance.flagColors[fa.color];
        backSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagBackgroundSymbol(fa.backPatern);
        frontSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagSymbol(fa.frontSymbol);
        backSymbol.color = SharedImagesManagerEx.Instance.flagColors[fa.backPaternColor];
        frontSymbol.color = SharedImagesManagerEx.Instance.flagColors[fa.frontSymbolColor];
    }
}
