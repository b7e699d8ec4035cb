/*
 * Holds the prefabs, materials and shaders assigned in the inspector for visual effects, and
 * exposes them through a static instance set in Awake. OnDestroy drops every reference and clears
 * the static instance only if it still points at this component. Of the two helpers, one plays an
 * elastic scale pop on a GameObject, and the other switches the grid's slot flash object and its
 * flashing component on or off.
 */
using UnityEngine;

public class EffectsManager : MonoBehaviour
{
    /// <summary>
    /// Awake overwrites this without checking, so the last component to wake becomes the shared
    /// instance.
    /// </summary>
    public static EffectsManager instance;

    /// <summary>
    /// //all the prefabs that the game will instantiate
    /// </summary>
    public Material doorShieldMat;
    public GameObject shieldSpherePrefab;
    public GameObject dustFallFxPrefab;
    public GameObject impactFxPrefab;
    public GameObject energyMuzzleFlash;
    public GameObject rifleMuzzleFlash;
    public GameObject groundHole;
    public GameObject slotFlash;
    public GameObject missileRainPlanePrefab;
    public GameObject empChargeEffect;
    public GameObject explostionPrefab;
    public GameObject skillAffectedPrefab;//continuous fx prefab on a defense when it is affected by a skill
    public GameObject missleExplotion;
    public GameObject teslaShot;
    public GameObject linePowerBuildingSHIELD;
    public GameObject linePowerBuildingDPS;
    public GameObject lineLaserWall;
    public GameObject lineLaserWallCollider;
    public GameObject lineForDragging;
    public GameObject turretExplotion;
    public GameObject bigTurretExplotion;
    public GameObject laserBeamBullet;
    public GameObject repairEffect;
    public GameObject meleeHit;
    public GameObject energyHit;
    public GameObject energyBeamConcentration;
    public GameObject electricEMPOnDefensesEffect;
    public GameObject footPrint;
    public GameObject skillAura;
    public GameObject peopleRunning;
    public GameObject skillCone;
    public GameObject debugPlane;
    public GameObject godModeFX;
    public GameObject teleportFX;
    public GameObject vibrationFX;
    public GameObject revealFX;
    public GameObject trumbleFX;
    public GameObject arrowsDefenseEditor;

    /// <summary>
    /// Shader name to give to all the materials on the vault and orbs
    /// </summary>
    public Shader titansShader;
    public Shader titansShaderEndScreen;

    /// <summary>
    /// Preloaded shaders transparent and diffuse for faster alpha transition
    /// </summary>
    public Shader transparentDiffuseShader;

	/// <summary>
	/// Preloaded material to assign
	/// </summary>
	public Material invisibilityMaterial;
	public Material invisibilityMaterialDefenseEditor;

    /// <summary>
    /// Shader for the defense premain menu
    /// </summary>
    public Shader defensesShader;
    public Shader mobileDiffuseShader;

    //ALL UTILITIES------

    void OnDestroy()
    {
        doorShieldMat = null;
        shieldSpherePrefab = null;
        dustFallFxPrefab = null;
        impactFxPrefab = null;
        energyMuzzleFlash = null;
        rifleMuzzleFlash = null;
        groundHole = null;
        slotFlash = null;
        missileRainPlanePrefab = null;
        empChargeEffect = null;
        explostionPrefab = null;
        skillAffectedPrefab = null;
        missleExplotion = null;
        teslaShot = null;
        linePowerBuildingSHIELD = null;
        linePowerBuildingDPS = null;
        lineLaserWall = null;
        lineLaserWallCollider = null;
        lineForDragging = null;
        turretExplotion = null;
        bigTurretExplotion = null;
        laserBeamBullet = null;
        repairEffect = null;
        meleeHit = null;
        energyHit = null;
        energyBeamConcentration = null;
        electricEMPOnDefensesEffect = null;
        footPrint = null;
        skillAura = null;
        peopleRunning = null;
        skillCone = null;
        debugPlane = null;
        godModeFX = null;
        teleportFX = null;
        vibrationFX = null;
        revealFX = null;
        trumbleFX = null;
        arrowsDefenseEditor = null;
        titansShader = null;
        titansShaderEndScreen = null;
        transparentDiffuseShader = null;
        invisibilityMaterial = null;
        invisibilityMaterialDefenseEditor = null;
        defensesShader = null;
        mobileDiffuseShader = null;

        // The guard keeps a newer instance that has already replaced this one from being cleared
        // when this older one is destroyed.
        if (instance == this) { instance = null; }
    }

    void Awake()
    {
        instance = this;
    }

    public void popupThisObject(GameObject obj, Vector3 initialScale)
    {
        // An iTween component on the object means a tween is still running on it. Returning here
        // stops a second scale animation from fighting the first over localScale.
        if (obj.GetComponent<iTween>() != null)
            return;

        ObjectID objID = obj.GetComponent<ObjectID>();
        if (objID != null)
        {
            // Objects whose ObjectID is 5, 11 or 12 are skipped and keep their current scale.
            if (objID.myID == 5 || objID.myID == 11 || objID.myID == 12)
                return;
        }

        // The scale is set first because ScaleFrom jumps to the given scale and animates back to
        // the current one. With initialScale (1,1,1), the object starts at (1,1.75,1) and settles
        // elastically at (1,1,1) over 0.8 seconds.
        obj.transform.localScale = initialScale;
        // With ignoretimescale set, the pop still plays while Time.timeScale is zero.
        iTween.ScaleFrom(obj, iTween.Hash("time", 0.8f,
                                          "scale", new Vector3(initialScale.x, initialScale.y * 1.75f, initialScale.z),
                                          "easetype", iTween.EaseType.easeOutElastic,
                                          "ignoretimescale", true));
    }

    /// <summary>
    /// When isOn is true, GridControl's slotFlash is shown and its mesh02 child gets a
    /// FlashMaterialComponent. When it is false, that component is destroyed and slotFlash is
    /// hidden.
    /// </summary>
    public void turnOnOffFlashingLastLeftSlot(bool isOn)
    {
        if (isOn)
        {
            GridControl.instance.slotFlash.SetActive(true);
            // Without a child named mesh02, Find returns null and reading gameObject throws a
            // NullReferenceException.
            GameObject maingo = GridControl.instance.slotFlash.transform.Find("mesh02").gameObject;

            // The check keeps repeated calls with true from adding a second flashing component.
            if (maingo.GetComponent<FlashMaterialComponent>() == null)
                maingo.AddComponent<FlashMaterialComponent>();
        }
        else
        {
            GameObject maingo = GridControl.instance.slotFlash.transform.Find("mesh02").gameObject;
            // Unity's Destroy takes effect at the end of the frame, after slotFlash has already
            // been deactivated below.
            Destroy(maingo.GetComponent<FlashMaterialComponent>());
            GridControl.instance.slotFlash.SetActive(false);
        }

    }
}
