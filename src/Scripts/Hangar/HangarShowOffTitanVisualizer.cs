/*
 * Shows one of the enemy player's titans for a collection entry beside a reference titan built
 * from maximum-stat parts. Init(TitanCollectionData…) builds that reference and looks up the
 * enemy's titan with the same id. Init(Titan…) stores both, hides the object unless the enemy
 * titan has every piece, and calls RefreshData. RefreshData fills the level, power, destroyed,
 * pilot and star labels. Once the controller is initialized, Update enlarges the model as it nears
 * the horizontal screen centre. LoadSkeleton swaps in the model for the current class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HangarShowOffTitanVisualizer : MonoBehaviour, ITitanVisualizable
{
    public Text StarsTxt;

    #region Variables
    public TitanClass titanClass;
        
    public Transform rootNode;

    public GameObject tankSkeleton;

    public GameObject rangedSkeleton;

    public GameObject supportSkeleton;

    /// <summary>
    /// Set only by Init; until then, or while it is not initialized, Update does nothing.
    /// </summary>
    private HangarShowOffController controller;

    public Material grayEffect;

    public Material normalEffect;

    /// <summary>
    /// The enemy player's titan for this collection id; null when the enemy has none.
    /// </summary>
    public Titan titan;

    /// <summary>
    /// The reference titan built with maximum-stat parts; RefreshData uses its power and stars as
    /// the comparison.
    /// </summary>
    public Titan collectionTitan;

    private Mech mech;

    public Text lblTitanLevel;

    public Text lblPower;

    public Text lblTitanName;

    public Image imgClass;

    public GameObject lblDestroyed;

    public HangarBuilding assembler;

    public Image imgPilot;

    public Image pilotFrame;

    public GameObject noPilot;

    public GameObject pilotInfo;

    public Text pilotName;
    public Text pilotLevel;

    public Image imgMedal;

    /// <summary>
    /// Per-class scales applied to rootNode by LoadSkeleton, which also copies the chosen one into
    /// titanScale.
    /// </summary>
    public Vector3 tankSize;

    public Vector3 rangedSize;

    public Vector3 supportSize;

    public GameObject repairParticlePrefab;

    public GameObject repairParticleObject;

    public UISkillsPanel skillsPanel;

    public GameObject titanPieceParticle;

    public GameObject stars;

    public Image background;

    public Text[] texts;

    //Propiedad en el editor con Id de TitanCollectionData
    public int collectionId;

    public Text lblTimerAssembler;
    public Text lblActionAssembler;
    public Text lblTimerRepair;
    public Text lblActionRepair;

    /// <summary>
    /// Base scale that Update enlarges up to 1.2 times.
    /// </summary>
    public Vector3 titanScale;

    public Transform platform;

    /// <summary>
    /// Captured in Start and written back to the platform every frame by Update.
    /// </summary>
    public Vector3 initialPos;

    public TitanCollectionData collectionData;


    #endregion Variables

    /// <summary>
    /// Drops references held by this component; the images and the texts array go through
    /// CleanUpUtils.CleanUp by reference.
    /// </summary>
    private void OnDestroy()
    {
        platform = null;
        lblTimerAssembler = null;
        lblActionAssembler = null;
        lblTimerRepair = null;
        lblActionRepair = null;
        lblTitanName = null;
        repairParticlePrefab = null;
        repairParticleObject = null;
        skillsPanel = null;
        titanPieceParticle = null;
        StarsTxt = null;
        noPilot = null;
        pilotInfo = null;
        pilotName = null;
        pilotLevel = null;
        assembler = null;
        rootNode = null;
        tankSkeleton = null;
        rangedSkeleton = null;
        supportSkeleton = null;
        controller = null;
	    grayEffect = null;
		normalEffect = null;
		titan = null;
		mech = null;
        lblTitanLevel =null;
        lblPower = null;
        lblDestroyed = null;

        CleanUpUtils.CleanUp(ref background);
        CleanUpUtils.CleanUp(ref texts);
        CleanUpUtils.CleanUp(ref imgPilot);
        CleanUpUtils.CleanUp(ref imgClass);
        CleanUpUtils.CleanUp(ref pilotFrame);
    }

    private void Start()
    {
        // platform must be assigned before Start, since Update relies on this captured position.
        initialPos = platform.localPosition;
    }

    private void Update()
    {
        if (controller == null || controller.initialized == false)
            return;

        // Uses the first child of this transform and the main camera to find the model's screen
        // position.
        var pos = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.GetChild(0).position);
        float offset = (pos.x - Screen.width / 2f);
        // Example on a 1920-wide screen: x at 1110 gives offset 150 and perc 0.5, so the scale is
        // 1.1 times titanScale. At 300 pixels or more from centre, perc is 0 and the scale is the
        // base.
        var perc = 1 - Mathf.Clamp(Mathf.Abs(offset) / (300f), 0f, 1f);

        var height = initialPos.y;
        var scale = Vector3.Lerp(titanScale, titanScale*1.2f, perc);
        // The platform is reset to its start position every frame, so any other move of it does
        // not last.
        platform.localPosition = new Vector3(initialPos.x, height, initialPos.z);
        rootNode.transform.localScale = scale;
    }

    #region Initialization

    public void Init(TitanCollectionData aCollectionData, HangarShowOffController aController, bool delayShow = false)
    {
        // The data comes from the serialized collectionId, not from the aCollectionData argument.
        collectionData = GameDataManager.Instance.titanTypes[collectionId];
        // Enemy titans are keyed by the collection id as a string.
        Titan ptr = HangarShowOffController.enemyPlayer.titans.ContainsKey(collectionData.id.ToString()) == true ? HangarShowOffController.enemyPlayer.titans[collectionData.id.ToString()] : null;
       
        //Build Titan
        var armr = PlayerTitanPart.CreateTitanPieceMaxStats(TitanPartType.ARM, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
        // Both arms and the other parts use the same class, modification, category and lowercased
        // attack type, so the two arms are identical.
        var armrr = PlayerTitanPart.CreateTitanPieceMaxStats(TitanPartType.ARM, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
        var legr = PlayerTitanPart.CreateTitanPieceMaxStats(TitanPartType.LEGS, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
        var bodyr = PlayerTitanPart.CreateTitanPieceMaxStats(TitanPartType.BODY, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());

        var t = new Titan(collectionData.titanClass);

        // Each part points back to the new titan before the stats are calculated.
        armr.titan = t;
        armrr.titan = t;
        legr.titan = t;
        bodyr.titan = t;

        t.arm_left = armr;
        t.arm_right = armrr;
        t.legs = legr;
        t.body = bodyr;
 
        // Runs after all four parts are set, so the reference power reflects a full maximum-stat
        // titan.
        t.CalculateStats();

        Init(t, ptr, aController, delayShow);
    }

    public void Init(Titan t, Titan rt, HangarShowOffController aController, bool delayShow = false)
    {
        assembler = (HangarBuilding)HangarShowOffController.enemyPlayer.GetBuildingByBuildingType(BuildingType.HANGAR);
        titan = rt;
        collectionTitan = t;

        mech = GetComponentInChildren<Mech>();

        // The object stays hidden unless the enemy titan exists with all pieces. RefreshData still
        // runs on a hidden object.
        gameObject.SetActive(rt != null && rt.HasAllPieces());

        controller = aController;

        RefreshData();

    }

    public void RefreshData()
    {
        // With no titan, the owned power shows as 0.
        var power = titan != null ? titan.power : 0;
          if(titan==null ||(titan!=null && titan.HasAllPieces() == false))
        {
            lblTitanLevel.text = "0";
        }
        else
        {
            lblTitanLevel.text = titan.level.ToString();
        }
        // The "n0" format groups digits with no decimals, e.g. "12,345/20,000", depending on
        // culture.
        lblPower.text = power.ToString("n0")+"/"+collectionTitan.power.ToString("n0");
        lblTitanName.text = LocalizationManager.Instance.GetText("tid_collections_name_" + collectionData.id);
        imgClass.sprite = SharedImagesManagerEx.Instance.GetClassIcon(collectionTitan.titanClass);

        UIHelper.SetNativeSizeEx(imgClass, EUIHelperImageSize.NativeSize);

        // An uncollected titan with collect above -1 leaves the label as it was. A complete
        // uncollected titan with collect -1 has its cost calculated. A collected titan is marked
        // destroyed when endRepairTs is -1, or when it is 0 and armor is 0.
        if (titan == null || titan.HasAllPieces() == false)
        {
            lblDestroyed.SetActive(false);            
        }
        else if (!titan.collected && titan.collect > -1)
        {           
        }
        else if (!titan.collected && titan.HasAllPieces() && titan.collect == -1)
        {
            lblDestroyed.SetActive(false);

            titan.CalculateCost();
        }
        else
        {
            if (titan.endRepairTs == -1 || (titan.endRepairTs == 0 && titan.armor == 0))
            {
                lblDestroyed.SetActive(true);
                SetRepairCost();
            }

            else if (titan.endRepairTs == 0 && titan.armor == titan.stats.armor)
            {
                lblDestroyed.SetActive(false);
            }
            else if (titan.endRepairTs == 0 && titan.armor < titan.stats.armor)
            {
                SetRepairCost();
                lblDestroyed.SetActive(false);
            }
            else if (titan.endRepairTs > 0)
            {
                lblDestroyed.SetActive(false);
            }
        }

        var starAmount = 0;
        if (titan != null && titan.HasAllPieces() == true)
   
        {         
            // A defender shows the label again, relabelled as busy in white, overriding the hide
            // above. The label object needs a child named lblDestroyed carrying UILocalization and
            // Text.
            if(titan.defender == true)
            {
                lblDestroyed.SetActive(true);

                Transform trnsform = lblDestroyed.transform.transform.Find("lblDestroyed");
                       trnsform.GetComponent<UILocalization>().SetNewTid("tid_busy");
                       trnsform.GetComponent<Text>().color = Color.white;
            }
            

            // Exactly one of the no-pilot and pilot-info objects is shown.
            noPilot.gameObject.SetActive(titan.pilot == null);
            pilotInfo.gameObject.SetActive(titan.pilot != null);
            if(titan.pilot!=null)
            {
                pilotName.text = LocalizationManager.Instance.GetText("tid_pilot_" + titan.pilot.name + "_name");
                pilotLevel.text = titan.pilot.level.ToString();
                imgPilot.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(titan.pilot.name);

                // Looks up the pilot by name; a name missing from pilots throws.
                var pilotData = GameDataManager.Instance.pilots[titan.pilot.name];
                pilotFrame.color = pilotData.GetPilotLevelColor();
            }
            else
            {
                pilotFrame.color = Color.white;
            }
            // Stars come from the enemy titan when it is complete, and otherwise from the
            // reference titan.
            starAmount = titan.titanData.Stars;
        }
        else
        {
            starAmount = collectionTitan.titanData.Stars;
            noPilot.gameObject.SetActive(true);
            pilotInfo.gameObject.SetActive(false);
        }   

        StarsTxt.text = (starAmount).ToString();
    }

    public void SetRepairCost()
    {
        var cost = titan.repairCost;
        if (cost == null)
            return;
    }

    public void SetClass(TitanClass tc, bool delay)
    {
        titanClass = tc;
        LoadSkeleton(delay);
    }

    private void LoadSkeleton(bool delay)
    {
        // Removes the previous skeletons under rootNode before the new one is added.
        foreach (Transform t in rootNode)
        {
            Destroy(t.gameObject);
        }

        GameObject skeleton = null;

        // HEALER reuses the support skeleton and size. A class with no case leaves skeleton null.
        switch (titanClass)
        {
            case TitanClass.RANGED:
                skeleton = rangedSkeleton;
                rootNode.transform.localScale = rangedSize;
                titanScale = rangedSize;
                break;
            case TitanClass.TANK:
                skeleton = tankSkeleton;
                rootNode.transform.localScale = tankSize;
                titanScale = tankSize;
                break;
            case TitanClass.SUPPORT:
                skeleton = supportSkeleton;
                rootNode.transform.localScale = supportSize;
                titanScale = supportSize;
                break;
            case TitanClass.HEALER:
                skeleton = supportSkeleton;
                rootNode.transform.localScale = supportSize;
                titanScale = supportSize;
                break;
        }

        var go = ObjectsInstantiator.LoadObject(skeleton);
        go.transform.SetParent(rootNode);

        // With delay, the model is parked 1000 units left until the Delay coroutine moves it back
        // after one second.
        go.transform.localPosition = delay ? (Vector3.left * 1000f) : Vector3.zero;
        go.transform.localScale = Vector3.one;
        // The model is turned 180 degrees about Y.
        go.transform.localRotation = Quaternion.Euler(0, 180f, 0);
        mech = go.GetComponent<Mech>();
        mech.Generate_Mech_Structure(titanClass);
        if(delay)
            StartCoroutine(Delay(go.transform));
    }

    IEnumerator Delay(Transform t)
    {
        yield return new WaitForSeconds(1f);
        t.localPosition = Vector3.zero;
    }

    public void SetPiece(TitanArm arm, PlayerTitanPart ptp)
    {
        if(ptp!=null)
        {
           // A null part is not passed to the mech, but the idle animation still starts.
           mech.SetPiece(arm, ptp);
        }
        StartCoroutine(StartAnimation());

        // Replaces the "owned/reference" power text with the enemy titan's power including its
        // pilot; titan must not be null.
        lblPower.text = titan.withPilotPower.ToString("n0");
    }

    public IEnumerator StartAnimation()
    {
        // A random wait of 0 to 1 seconds staggers idle starts across visualizers.
        yield return new WaitForSeconds(Random.Range(0f, 1f));
        rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", true);
    }

    public void StopAnimation()
    {
        rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", false);
    }

    /// <summary>
    /// This visualizer answers ITitanVisualizable with fixed values: index 0, not in the common
    /// hangar, and in the viewport.
    /// </summary>
    public int GetIndex()
    {
        return 0;
    }

    public void SetIndex(int i)
    {
    }

    public bool IsInCommonHangar()
    {
        return false;
    }

    public void SetIsInCommonHangar(bool isInCommonHangar)
    {
    }

    public TitanCollectionData GetCollectionData()
    {
        return collectionData;
    }

    public Titan GetTitan()
    {
        return titan;
    }

    public GameObject GetPilotInfo()
    {
        return pilotInfo;
    }

    public void PreInit(TitanCollectionData aCollectionData, IHangarController aController, bool delayShow = false, string loadTag = null)
    {
        // The controller is cast to HangarShowOffController, so any other controller type throws.
        // loadTag is not used.
        Init(aCollectionData, (HangarShowOffController)aController, delayShow);
    }

    public void PostInit()
    {
    }

    public void RepairPressed()
    {
    }

    public void PrepareForMiniTutorial()
    {
    }

    public bool IsInViewport()
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public void SetOnSwitchCallback(System.Action<ITitanVisualizable, int> onSwitch)
    {
    }
    #endregion Initialization

    public void SetLoadTag(string loadTag)
    {
    }
    public void ReInit()
    {
    }
    public void Reset()
    {
    }
}
