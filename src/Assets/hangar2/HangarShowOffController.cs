/*
 * Shows a hangar row for the static enemyPlayer, so enemyPlayer must be set before Init runs. Init
 * saves the main camera's projection, switches it to orthographic size 5, fetches enemyPlayer's
 * hangar building and builds one panel per titan type; HomePressedShit restores the camera before
 * destroying the object. ChangeStatus reuses center's children in the order of the titan type
 * dictionary, sorts them with a static comparator that reads the local player's data, and reorders
 * the hierarchy to match. Panel presses here do nothing, and assembler requests return false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HangarShowOffController : MenuPanelController, IHangarController
{
    public static bool DELAY_SHOW = false;

    public HangarStatus status = HangarStatus.IDLE;
    public GameObject center;
    public GameObject TitanPrefab;
    public GameObject emptyTitanPrefab;
    public GameObject lockedTitanPrefab;
    public UnityEngine.UI.GridLayoutGroup grid;
    public GameObject clicked;
    public ScrollRectSnap snap;

    public HangarBuilding assembler;

    public static float outTransition = .4f;

    public List<GameObject> panels = new List<GameObject>();

    private List<ITitanVisualizable> _titanPanels = new List<ITitanVisualizable>();

    public static Titan titanToOpen = null;

    public GameObject normalPanel;

    public GameObject mainPanel;

    public static EnemyPlayer enemyPlayer;

    /// <summary>
    /// Camera state recorded by Init and put back by HomePressedShit.
    /// </summary>
    private bool wasPrespective;
    private float size;

    protected override void OnDestroyInternal()
    {
        center = null;
        TitanPrefab = null;
        emptyTitanPrefab = null;
        lockedTitanPrefab = null;
        grid = null;
        clicked = null;
        snap = null;
        assembler = null;
        titanToOpen = null;
        normalPanel = null;
        mainPanel = null;
        CleanUpUtils.CleanUp(ref panels);
        CleanUpUtils.CleanUp(ref _titanPanels);
    }

    public override void Init3D()
    {

    }

    public bool IsInitialized()
    {
        return initialized;
    }

    public IEnumerator ShowTitans()
    {
        Vector3 scale = center.transform.localScale;
        Vector3 newScale = scale;

        newScale.z = 0;

        center.transform.localScale = newScale;

        yield return new WaitForSeconds(0.2f);

        center.transform.localScale = scale;
    }

    public override bool CanUpgrade()
    {
        return true;
    }

    public override void UpgradePreFinished()
    {
    }

    public override void Unload3D()
    {
    }

    void Start()
    {
        showUpgradePopup = true;
    }

    public override InfoPanelType GetInfoPanelType()
    {
        return InfoPanelType.HANGAR_NORMAL;
    }

    public override void Init()
    {
        wasPrespective = !Camera.main.orthographic;
        size = Camera.main.orthographicSize;
        Camera.main.orthographic = true;
        Camera.main.orthographicSize = 5;

        mainPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // enemyPlayer must already be set and must own a hangar building of this type.
        assembler = (HangarBuilding)enemyPlayer.GetBuildingByBuildingType(BuildingType.HANGAR);

        normalPanel.gameObject.SetActive(true);

        status = HangarStatus.IDLE;
        ChangeStatus();
        Init3D();
    }

    /// <summary>
    /// Reruns the full Init, camera switch included, only while initialized is set.
    /// </summary>
    public override void UpgradeFinished()
    {
        if (initialized)
            Init();
    }

    public override void UpgradeStarted()
    {

    }

    public override void PopupOpened()
    {

    }

    public override void PopupClosed()
    {

    }

    public override void OnExit()
    {
        initialized = false;
        titanToOpen = null;
    }

    public static int CompareTitansHangar(Titan a, Titan b)
    {
        if (a == titanToOpen)
            return -1;
        if (b == titanToOpen)
            return 1;

        return -a.withPilotPower.CompareTo(b.withPilotPower);
    }

    /// <summary>
    /// Sort order: collections in the local player's modifiedCollections first, then owned titans
    /// ahead of unowned ones. Among owned titans, those with all pieces come first, then
    /// uncollected ahead of collected. Uncollected titans sort by category and then titanClass
    /// ascending, and the rest by power descending. Unowned pairs have every flag false and power
    /// 0, so only category and class separate them.
    /// </summary>
    public static int CompareTitansCollectionHangar(TitanCollectionData a, TitanCollectionData b)
    {
        bool moda = PlayerManager.Instance.player.modifiedCollections.Contains(a.id);
        bool modb = PlayerManager.Instance.player.modifiedCollections.Contains(b.id);
        if (moda != modb)
        {
            // Negated so that true sorts ahead of false.
            return -moda.CompareTo(modb);
        }

        Titan titanA = null;
        PlayerManager.Instance.player.titans.TryGetValue(a.id.ToString(), out titanA);
        Titan titanB = null;
        PlayerManager.Instance.player.titans.TryGetValue(b.id.ToString(), out titanB);

        if (titanA != null && titanB == null)
            return -1;

        if (titanA == null && titanB != null)
            return 1;

        bool collectionpa = false;
        bool collectionpb = false;
        
        bool collectiona = false;
        bool collectionb = false;
        uint powera = 0;
        uint powerb = 0;
        // titanB is non-null here as well, since the mixed owned and unowned cases returned above.
        if (titanA != null)
        {
            collectionpa = titanA.HasAllPieces();
            collectionpb = titanB.HasAllPieces();

            collectiona = titanA.collected;
            collectionb = titanB.collected;
            powera = titanA.power;
            powerb = titanB.power;
        }
        if (collectionpa != collectionpb)
        {
            return -collectionpa.CompareTo(collectionpb);
        }

        if (collectiona != collectionb)
        {
            // Not negated, so uncollected titans (false) sort ahead of collected ones.
            return collectiona.CompareTo(collectionb);
        }
        if (!collectiona)
        {
            var aCategory = a.category;
            var bCategory = b.category;
            if (aCategory != bCategory) 
            {
                return aCategory.CompareTo(bCategory);   
            }

            var aClass = a.titanClass;
            var bClass = b.titanClass;
            if (aClass != bClass)
            {
                return aClass.CompareTo(bClass);
            }
        }

        return -powera.CompareTo(powerb);
    }

    public static int CompareTitansCollectionHangar(ITitanVisualizable ha, ITitanVisualizable hb)
    {
        var a = ha.GetCollectionData();
        var b = hb.GetCollectionData();
        return CompareTitansCollectionHangar(a, b);
    }

    public static int CompareTitansPower(Titan a, Titan b)
    {
        return -a.withPilotPower.CompareTo(b.withPilotPower);
    }

    private void OnVisualizableSwitch(ITitanVisualizable titanVisualizable, int index)
    {
        int titanVisualizersCount = _titanPanels == null ? 0 : _titanPanels.Count;
        if (index >= 0 && index < titanVisualizersCount)
        {
            _titanPanels[index] = titanVisualizable;
        }
    }

    void ChangeStatus()
    {
        if (status == HangarStatus.IDLE)
        {
            _titanPanels.Clear();
            panels.Clear();
            // New lists replace the cleared ones, so references taken before this point keep the
            // old, now empty, lists.
            _titanPanels = new List<ITitanVisualizable>();
            panels = new List<GameObject>();
            int titansCount = 0;
            List<TitanCollectionData> customTitans = new List<TitanCollectionData>();
            foreach (TitanCollectionData collection in GameDataManager.Instance.titanTypes.Values)
            {
                customTitans.Add(collection);
            }
            foreach (TitanCollectionData collectionData in customTitans)
            {
                // Child titansCount of center becomes the panel for the next type, so center needs
                // one child per titan type; no loader tag is passed.
                GameObject titan = center.transform.GetChild(titansCount).gameObject;
                ITitanVisualizable itv = titan.GetComponent<ITitanVisualizable>();
                itv.PreInit(collectionData, this, DELAY_SHOW, null);

                titan.name = "titan_" + titansCount;

                panels.Add(titan);
                _titanPanels.Add(itv);
                itv.SetOnSwitchCallback(OnVisualizableSwitch);
                titansCount++;
            }

            // The list is sorted before indexes are assigned, so SetIndex and sibling order follow
            // the comparator.
            _titanPanels.Sort(CompareTitansCollectionHangar);

            for (int i = 0, size = _titanPanels.Count; i < size; i++)
            {
                ITitanVisualizable itv = _titanPanels[i];
                itv.SetIndex(i);
                itv.GetTransform().SetAsLastSibling();
                itv.PostInit();
            }

            enemyPlayer.modifiedCollections.Clear();
            DELAY_SHOW = false;

            // The snap needs this back-reference before its Init runs.
            snap.allianceHangarController = this;

            GameObject slidePlace = null;

            slidePlace = _titanPanels[1].GetGameObject();

            snap.Init();

        }
    }

    /// <summary>
    /// Hides and closes the panel as a popup; the camera stays as Init set it until HomePressedShit
    /// runs.
    /// </summary>
    public override bool HomePressed()
    {
        gameObject.SetActive(false);
        PopupManager.Instance.ClosePopup(GetComponent<RectTransform>(), true, false, true);
        return false;
    }

    /// <summary>
    /// The camera goes back to orthographic only if it was orthographic before Init, and its saved
    /// size is restored before the object is destroyed.
    /// </summary>
    public void HomePressedShit()
    {
        Camera.main.orthographic = !wasPrespective;
        Camera.main.orthographicSize = size;
        Destroy(gameObject);
    }

    public void AlertClosed()
    {

    }

    void Update()
    {
        if (!initialized)
            return;
    }

    public void SetTitanToOpen(Titan t)
    {
        titanToOpen = t;
    }

    public void CollectionsPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    }

    public void CloseDetail()
    {

    }

    /// <summary>
    /// Finds the panel whose first child is horizontally closest to the screen center; ties keep
    /// the earlier panel, and an empty list gives null.
    /// </summary>
    public GameObject GetCentered()
    {
        float delta = float.MaxValue;
        GameObject toRet = null;
        foreach (GameObject go in panels)
        {
            Vector3 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, go.transform.GetChild(0).position);
            float newDelta = Mathf.Abs(pos.x - Screen.width / 2.0f);
            if (newDelta < delta)
            {
                delta = newDelta;
                toRet = go;
            }
        }
        return toRet;
    }

    public void HideMainMenu()
    {
        mainPanel.gameObject.SetActive(false);
    }

    public void ClearSelected()
    {
        clicked = null;
    }

    public void TitanPanelPressed(GameObject go) {}

    public bool GoToAssembler(HangarTitanVisualizer t) { return false; }

    /// <summary>
    /// clicked must hold an object with HangarShowOffTitanVisualizer and CanvasGroup; its rootNode
    /// and alpha are restored and the main panel is shown before every visualizer refreshes.
    /// </summary>
    public void RefreshTitans()
    {
        clicked.GetComponent<HangarShowOffTitanVisualizer>().rootNode.gameObject.SetActive(true);

        clicked.GetComponent<CanvasGroup>().alpha = 1.0f;
        mainPanel.gameObject.SetActive(true);
        foreach (ITitanVisualizable titanVisualizer in _titanPanels)
        {
            titanVisualizer.RefreshData();
        }

    }

    /// <summary>
    /// Stops after the first visualizer whose titan uid equals id.
    /// </summary>
    public void RefreshTitans(string id)
    {
        foreach (ITitanVisualizable titanVisualizer in _titanPanels)
        {
            var titan = titanVisualizer.GetTitan();
            if (titan != null && titan.uid == id)
            {
                titanVisualizer.RefreshData();
                break;
            }
        }

    }
}
