/*
 * Pages a filtered, sorted list of player titan parts through a fixed pool of four InventoryPiece
 * cards. Awake builds the pool once from the prefab. Init primes each card, drops parts that are
 * mounted or excluded, trims the list during the tutorial, sorts it, and shows page zero. ShowPage
 * maps the current page onto the pool and sets the previous and next buttons, and PrevPage,
 * NextPage and GetFirstTitanPart move between pages. SwapPieces and ReAdd change _slots in place,
 * and the change shows on the next ShowPage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryPage : MonoBehaviour
{
    /// <summary>
    /// The number of cards per page, which is also the size of the card pool.
    /// </summary>
    private const int ELEMENTS_PER_PAGE = 4;
    public GameObject PieceCardPrefab;
    public Transform twoButtonsRoot;
    public ISliderReceiver controller;
    public int fuseLimit = -1;
    /// <summary>
    /// Zero-based page index, so a page starts at slot currentPage * ELEMENTS_PER_PAGE.
    /// </summary>
    private int currentPage = 0;
    /// <summary>
    /// The parts the pages display; SwapPieces can leave null entries here.
    /// </summary>
    private List<PlayerTitanPart> _slots = new List<PlayerTitanPart>();
    private List<InventoryPiece> _buttons = new List<InventoryPiece>();
    public Button btnPrev;
    public Button btnNext;

    private void OnDestroy() {
        twoButtonsRoot = null;
        controller = null;
        CleanUpUtils.CleanUp(ref btnPrev);
        CleanUpUtils.CleanUp(ref btnNext);
        CleanUpUtils.CleanUp(ref _slots);
        CleanUpUtils.CleanUp(ref _buttons);
    }

    /// <summary>
    /// Builds the card pool once under twoButtonsRoot, adds an InventoryPiece to each card and
    /// routes the card's button click to ButtonPressed.
    /// </summary>
    private void Awake() {
        for (int i = 0; i < ELEMENTS_PER_PAGE; i++) {
            GameObject pieceCard = Instantiate(PieceCardPrefab);
            pieceCard.transform.SetParent(twoButtonsRoot);
            // SetParent keeps the world transform by default, which can change localScale, so the
            // prefab's scale is set again after parenting.
            pieceCard.transform.localScale = PieceCardPrefab.transform.localScale;
            InventoryPiece eb = pieceCard.AddComponent<InventoryPiece>();
            eb.interactable = true;
            eb.card = pieceCard.GetComponent<FullCardPiece>();
            pieceCard.GetComponent<Button>().onClick.AddListener(eb.ButtonPressed);
            _buttons.Add(eb);
        }
    }

    public void Init(List<PlayerTitanPart> parts, ISliderReceiver aController, int aFuseLimit, bool fuser, List<PlayerTitanPart> exclude) {
        // Shows the container, then lets each card record its layout position and cache its canvas
        // before any card gets a part.
        twoButtonsRoot.parent.gameObject.SetActive(true);
        foreach (InventoryPiece iPiece in _buttons) {
            iPiece.OwnStart();
        }

        // Sorts the caller's own list object in place with ComparerPieces and reverses it when
        // fuser is true.
        SortInOrderTheParts(ref parts, fuser);

        controller = aController;
        currentPage = 0;
        fuseLimit = aFuseLimit;
        if (_slots != null) _slots.Clear();
        foreach (PlayerTitanPart ptp in parts) {
            // A part becomes a slot only if it is not on a titan and not in exclude. A null
            // exclude filters nothing out.
            if (ptp.titan == null && (exclude == null || !exclude.Contains(ptp))) _slots.Add(ptp);
        }

        // While a tutorial is active, the slots shrink to at most one body, two arms and one legs
        // part.
        if (TutorialManager.instance.active) {
            _slots = GetOnlyPiecesToCreateOneTitan(_slots);
        }

        // Sets the final order: more stars come first, and on equal stars higher rarity comes
        // first. For example, a 3-star part comes before a 2-star part whatever their rarity.
        _slots.Sort((PlayerTitanPart p1, PlayerTitanPart p2) => {
            int stars1 = Utils.GetStarsByCategoryAndModification(p1.titanPart.titanCategory, p1.titanPart.partModification);
            int stars2 = Utils.GetStarsByCategoryAndModification(p2.titanPart.titanCategory, p2.titanPart.partModification);

            return stars1 == stars2 ? p2.rarity.CompareTo(p1.rarity) : stars2.CompareTo(stars1);
        });

        ShowPage();
    }

    /// <summary>
    /// Orders by category descending, then class ascending, then rarity descending, then part type
    /// ascending. Each key decides only when all earlier keys tie.
    /// </summary>
    private int ComparerPieces(PlayerTitanPart a, PlayerTitanPart b) {
        int compareResult = -a.titanPart.titanCategory.CompareTo(b.titanPart.titanCategory);
        if (compareResult != 0) return compareResult;

        compareResult = a.titanPart.titanClass.CompareTo(b.titanPart.titanClass);
        if (compareResult != 0) return compareResult;

        compareResult = -a.rarity.CompareTo(b.rarity);
        if (compareResult != 0) return compareResult;

        return a.titanPart.partType.CompareTo(b.titanPart.partType);
    }

    private void SortInOrderTheParts(ref List<PlayerTitanPart> parts, bool fuser) {
        parts.Sort(ComparerPieces);

        if (fuser) parts.Reverse();
    }

    /// <summary>
    /// Keeps the first BODY, the first two ARM and the first LEGS parts in list order. All other
    /// parts, including other part types, are dropped, so the result holds at most four entries.
    /// </summary>
    private List<PlayerTitanPart> GetOnlyPiecesToCreateOneTitan(List<PlayerTitanPart> parts) {
        List<PlayerTitanPart> res = new List<PlayerTitanPart>();
        bool isBody = false, isArm1 = false, isArm2 = false, isLikeg = false;

        foreach (var p in parts) {
            switch (p.titanPart.partType) {
                case TitanPartType.BODY:
                    if (!isBody) {
                        isBody = true;
                        res.Add(p);
                    }
                    break;
                case TitanPartType.ARM:
                    if (!isArm1) {
                        isArm1 = true;
                        res.Add(p);
                    } else if (!isArm2) {
                        isArm2 = true;
                        res.Add(p);
                    }
                    break;
                case TitanPartType.LEGS:
                    if (!isLikeg) {
                        isLikeg = true;
                        res.Add(p);
                    }
                    break;
            }
        }

        return res;
    }

    /// <summary>
    /// Puts newPtp in oldPtp's slot. If newPtp already sits in another slot, that slot is nulled
    /// first, so the part is not listed twice. The method does nothing when oldPtp is not in
    /// _slots.
    /// </summary>
    public void SwapPieces(PlayerTitanPart oldPtp, PlayerTitanPart newPtp) {
        Debug.Log(oldPtp);
        if (_slots.IndexOf(oldPtp) > -1) {
            if (newPtp != null && _slots.IndexOf(newPtp) > -1)
                _slots[_slots.IndexOf(newPtp)] = null;

            _slots[_slots.IndexOf(oldPtp)] = newPtp;
        }
    }

    /// <summary>
    /// Puts the part back at the index the card recorded at Init. That index must still lie within
    /// _slots.
    /// </summary>
    public void ReAdd(PieceButtonController pbc) {
        _slots[pbc.initIdx] = pbc.ptp;
    }

    /// <summary>
    /// Fills the cards from slot currentPage*4 onward. A null slot reaches InventoryPiece.Init as
    /// null, and that card hides itself.
    /// </summary>
    public void ShowPage() {
        int idxB = 0;
        Debug.Log(_slots.Count);
        for (; idxB < ELEMENTS_PER_PAGE && (idxB + currentPage*ELEMENTS_PER_PAGE) < _slots.Count; idxB++) {
            PlayerTitanPart ptp = _slots[idxB + currentPage*ELEMENTS_PER_PAGE];
            _buttons[idxB].Init(ptp, controller, true, idxB + currentPage*ELEMENTS_PER_PAGE, fuseLimit);
        }

        // Cards past the end of _slots get no part, so they deactivate.
        for (; idxB < _buttons.Count; idxB++) {
            _buttons[idxB].Init(null, controller, true);
        }

        btnPrev.interactable = currentPage != 0;
        // The last page index is (Count-1)/4 in integer division, before the rounding. With 9
        // slots, 8/4 = 2, so Next is enabled on pages 0 and 1. With 0 slots, -1/4 truncates to 0
        // and Next stays off.
        btnNext.interactable = currentPage < Mathf.RoundToInt((_slots.Count - 1)/ELEMENTS_PER_PAGE);
    }

    public void PrevPage() {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        currentPage--;
        // The page is clamped at zero. NextPage has no clamp of its own, so its range comes from
        // btnNext's state set in ShowPage.
        if (currentPage < 0) currentPage = 0;
        CheckForDownloadingAssetAndKill();
        ShowPage();
    }

    public void NextPage() {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        currentPage++;
        CheckForDownloadingAssetAndKill();
        ShowPage();
    }

    /// <summary>
    /// Destroys every active transform named abSign under each card, including nested ones, before
    /// the cards are initialised for another page.
    /// </summary>
    private void CheckForDownloadingAssetAndKill() {
        foreach (InventoryPiece iPiece in _buttons) {
            var ttt = iPiece.transform.GetComponentsInChildren<Transform>();
            foreach (Transform child in ttt) {
                if (child.name == "abSign") Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Searches the visible page, then pages forward while Next is enabled, then back while Prev is
    /// enabled, and returns the first card holding a part of partType. TitanPartType.COUNT matches
    /// any part. Each page turn plays a click and redraws the page. When nothing matches, the
    /// result is null and the view is left on page 0.
    /// </summary>
    public InventoryPiece GetFirstTitanPart(TitanPartType partType) {
        Debug.Log(_buttons.Count);
        foreach (var piece in _buttons) {
            Debug.Log(piece.ptp != null ? piece.ptp.titanPart.partType.ToString() : "No part");
            if (piece.ptp == null) continue;
            if (piece.ptp.titanPart.partType == partType || partType == TitanPartType.COUNT) return piece;
        }

        while (btnNext.interactable) {
            NextPage();

            foreach (var piece in _buttons) {
                Debug.Log(piece.ptp != null ? piece.ptp.titanPart.partType.ToString() : "No part");
                if (piece.ptp == null) continue;
                if (piece.ptp.titanPart.partType == partType || partType == TitanPartType.COUNT) return piece;
            }
        }
        
        while (btnPrev.interactable) {
            PrevPage();

            foreach (var piece in _buttons) {
                Debug.Log(piece.ptp != null ? piece.ptp.titanPart.partType.ToString() : "No part");
                if (piece.ptp == null) continue;
                if (piece.ptp.titanPart.partType == partType || partType == TitanPartType.COUNT) return piece;
            }
        }

        return null;
    }
}
