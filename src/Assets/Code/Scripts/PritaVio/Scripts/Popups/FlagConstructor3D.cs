/*
 * Puts a FlagAlliance onto two skinned mesh renderers. Both materials get the same pattern and
 * symbol textures from CachingLoader and the same three colours from the shared table. OnDestroy
 * clears both texture slots on each material.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagConstructor3D : MonoBehaviour
{

    #region CLEANUP
    void OnDestroy()
    {
        // Reading .material gives each renderer its own material instance. These calls therefore
        // clear textures on that instance, not on the shared asset.
        meshRenderer1.material.SetTexture("_MainTex_1", null);
        meshRenderer2.material.SetTexture("_MainTex_1", null);
        meshRenderer1.material.SetTexture("_MainTex_2", null);
        meshRenderer2.material.SetTexture("_MainTex_2", null);
        meshRenderer1 = null;
        meshRenderer2 = null;
    }

    #endregion
    public SkinnedMeshRenderer meshRenderer1;
    public SkinnedMeshRenderer meshRenderer2;

    public void Init(FlagAlliance fa)
    {
        // Slot _MainTex_1 gets the pattern texture and _MainTex_2 the symbol texture. The two
        // texture kinds are built with different boolean arguments.
        meshRenderer1.material.SetTexture("_MainTex_1", GenericSingleton<CachingLoader>.Instance.CreateFlagTextureFromSprite(fa.backPatern, true, false));
        meshRenderer2.material.SetTexture("_MainTex_1", GenericSingleton<CachingLoader>.Instance.CreateFlagTextureFromSprite(fa.backPatern, true, false));
        meshRenderer1.material.SetTexture("_MainTex_2", GenericSingleton<CachingLoader>.Instance.CreateFlagTextureFromSprite(fa.frontSymbol, false, false));
        meshRenderer2.material.SetTexture("_MainTex_2", GenericSingleton<CachingLoader>.Instance.CreateFlagTextureFromSprite(fa.frontSymbol, false, false));

        // _Color takes the base colour, _Color_1 the pattern colour and _Color_2 the symbol
        // colour, matching the texture slots above.
        meshRenderer1.material.SetColor("_Color", SharedImagesManagerEx.Instance.flagColors[fa.color]);
        meshRenderer2.material.SetColor("_Color", SharedImagesManagerEx.Instance.flagColors[fa.color]);
        meshRenderer1.material.SetColor("_Color_1", SharedImagesManagerEx.Instance.flagColors[fa.backPaternColor]);
        meshRenderer2.material.SetColor("_Color_1", SharedImagesManagerEx.Instance.flagColors[fa.backPaternColor]);
        meshRenderer1.material.SetColor("_Color_2", SharedImagesManagerEx.Instance.flagColors[fa.frontSymbolColor]);
        meshRenderer2.material.SetColor("_Color_2", SharedImagesManagerEx.Instance.flagColors[fa.frontSymbolColor]);
    }
}
