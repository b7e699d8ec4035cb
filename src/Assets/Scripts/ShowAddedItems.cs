/*
 * Shows a summary of added pieces, artifacts and titanium/uranium. It enables one slot per item
 * and disables the rest, then widens the root to fit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ShowAddedItems : MonoBehaviour
{
    public RectTransform rootT;
    public Text lblTitanium;
    public Text lblUranium;
    public GameObject[] artifactsObjs;
    public GameObject[] piecesObjs;
    public Image[] artifacts;
    public CardPiece[] pieces;


    /// <summary>
    /// Pieces and artifacts each use slots from index 0. pis and arts must not be longer than their
    /// slot arrays.
    /// </summary>
    public void Init(List<KeyValuePair<string, PlayerTitanPart>> pis, List<Artifact> arts, int t, int u)
    {
        int num = pis.Count + arts.Count;
        int i;
        for (i = 0; i < pis.Count; i++)
        {
            this.piecesObjs[i].SetActive(true);
            this.pieces[i].Init(pis[i].Value, null, false, 0.3f, 0f);
        }
        while (i < this.piecesObjs.Length)
        {
            this.piecesObjs[i].SetActive(false);
            i++;
        }
        i = 0;
        while (i < arts.Count)
        {
            this.artifactsObjs[i].SetActive(true);
            this.artifacts[i].sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(arts[i].name);
            i++;
        }
        while (i < this.artifactsObjs.Length)
        {
            this.artifactsObjs[i].SetActive(false);
            i++;
        }
        this.lblTitanium.text = t.ToString();
        this.lblUranium.text = u.ToString();
        // Width is 223 per item plus 560. For example, two pieces and one artifact give 3 × 223 +
        // 560 = 1229, and the height is kept.
        this.rootT.sizeDelta = new Vector2((float)(223 * num) + 560f, this.rootT.sizeDelta.y);
    }
}
