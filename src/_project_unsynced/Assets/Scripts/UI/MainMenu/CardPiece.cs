/*
 * Card view for one titan part. Init either shows the card face-up, or leaves it face-down waiting
 * for a press. With a forge controller, Init also preloads inactive rarity and star effects as
 * children. Animate flips the card once. Without a controller it rotates, optionally after a
 * delay. With a controller, WaitForEffect plays the effects in sequence, turns the card and may
 * add a glow. It then shows a celebration popup or tells the controller the piece turned. Glow
 * objects go into a static list shared by all cards, and that list is cleared when the last
 * started card is destroyed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


public class CardPiece : MonoBehaviour
{

    public Image back;
    public Image border;
    public PieceTable pieceTable;
    public PlayerTitanPart ptp;
    public PieceCelebrationData celebration;

    bool wobbling;
    float t = 0;

    public bool hasEffect { get; private set; }

    Vector3[] listPoints;
    public Vector3 initialPos;
    private bool hidden = true;
    public bool clicked = false;

    private float tRotate = 0.3f;

    public NewForgeController controller;

    private float valueX, valueY, movementSpeed;

    /// <summary>
    /// Shared by every CardPiece; WaitForEffect adds to it, so it must be created before a
    /// maximum-subcategory part is revealed.
    /// </summary>
    public static List<GameObject> GLOWS;

    private float delay = 0;

    private GameObject _rarityFx;
    private GameObject _starsFx;

    private Vector3 initScale;

    /// <summary>
    /// Counts cards whose Start has run; it is incremented in Start and decremented in OnDestroy.
    /// </summary>
    private static int _refCount = 0;

    void OnDestroy()
    {
        // The count is floored at zero. When it reaches zero, the shared GLOWS list is cleaned up.
        _refCount = _refCount - 1 < 0 ? 0 : _refCount - 1;

        _rarityFx = null;
        _starsFx = null;
        controller = null;
        ptp = null;
        pieceTable = null;
        CleanUpUtils.CleanUp(ref border);
        CleanUpUtils.CleanUp(ref back);
        if (_refCount <= 0)
        {
            CleanUpUtils.CleanUp<GameObject>(ref GLOWS);
        }
    }

    void Start()
    {
        _refCount++;        
    }

    void OnEnable()
    {
        // On re-enable, leftover effect objects are destroyed. The rarity effect is only destroyed
        // when no part is assigned.
        if (_rarityFx != null && ptp == null)
        {
            Destroy(_rarityFx);
        }
        if (_starsFx != null)
        {
            Destroy(_starsFx);
        }
    }

    void Update()
    {
        //Wobbling on release
        if (wobbling)
        {
            t += Time.deltaTime * movementSpeed;

            // The offset follows a parametric curve in the XY plane driven by t. valueX and valueY
            // vary its shape per card, and the offset is scaled by 5 around initialPos.
            float y = Mathf.Cos(t) * (-2 * Mathf.Cos(valueX * t) - Mathf.Pow(Mathf.Sin(t / 12), 5) + Mathf.Exp(Mathf.Cos(t)));
            float x = Mathf.Sin(t) * (-2 * Mathf.Cos(valueY * t) - Mathf.Pow(Mathf.Sin(t / 12), 5) + Mathf.Exp(Mathf.Cos(t)));
            transform.localPosition = initialPos + new Vector3(x, y, 0) * 5;
        }

        if (clicked && hidden)
        {
            // During the flip, the back shows until the quaternion's y component passes -0.5 and
            // the border shows after it, so the visible face swaps mid-rotation.
            back.gameObject.SetActive(transform.localRotation.y > -0.5f);
            border.gameObject.SetActive(transform.localRotation.y < -0.5f);
        }
    }

    /// <summary>
    /// aController selects the forge reveal path with effects. aHidden selects face-down (clicked
    /// false) or face-up (clicked true, rotated 180°). delay is used only by the flip without a
    /// controller, and animSpeed is not read.
    /// </summary>
    public void Init(PlayerTitanPart aPtp, NewForgeController aController = null, bool aHidden = true, float animSpeed = .3f, float delay = 0)
    {

        this.delay = delay;

        tRotate = 0.3f;

        hasEffect = false;

        initScale = transform.localScale;

        if (aController != null)
        {
            GameObject go = SharedEffectsManager.Instance.GetReveal(aPtp.rarity);

            if (go != null)
            {
                // Any earlier effect instance is destroyed first, so calling Init again does not
                // stack effects.
                if (_rarityFx != null)
                {
                    Destroy(_rarityFx);
                    _rarityFx = null;
                }
                _rarityFx = ObjectsInstantiator.LoadObject(go);
                _rarityFx.transform.SetParent(transform);
                _rarityFx.transform.localScale = Vector3.one;
                _rarityFx.transform.localPosition = Vector3.zero;
                _rarityFx.SetActive(false);
                hasEffect = true;
            }

            // The stars effect is chosen by the star count that Utils derives from the part's
            // category and modification.
            go = SharedEffectsManager.Instance.GetStarsFx(Utils.GetStarsByCategoryAndModification(aPtp.titanPart.titanCategory, aPtp.titanPart.partModification));

            if (go != null)
            {
                if (_starsFx != null)
                {
                    Destroy(_starsFx);
                    _starsFx = null;
                }
                _starsFx = ObjectsInstantiator.LoadObject(go);
                _starsFx.transform.SetParent(transform);
                _starsFx.transform.localScale = Vector3.one;
                _starsFx.transform.localPosition = Vector3.zero;
                _starsFx.SetActive(false);
                hasEffect = true;
            }
        }

        initialPos = transform.localPosition;


        hidden = aHidden;

        if (aController == null)
        {
            transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        else
        {
            transform.localRotation = Quaternion.identity;
        }

        ptp = aPtp;
        pieceTable.SetStats(ptp);
        int _class = (int)ptp.titanPart.titanClass;
        border.color = TitanPart.GetColorForThisPiece(ptp);

        initialPos = transform.localPosition;

        controller = aController;



        if (hidden)
        {
            clicked = false;
            back.gameObject.SetActive(true);
            border.gameObject.SetActive(false);
        }
        else
        {
            clicked = true;
            border.gameObject.SetActive(true);
            transform.localRotation = Quaternion.Euler(Vector3.up * 180);
            back.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Wobble only sets the random curve parameters and starts the motion; WaitForEffect stops it.
    /// </summary>
    public void Wobble()
    {
        valueX = Random.Range(3f, 5f);
        valueY = Random.Range(3f, 5f);
        movementSpeed = Random.Range(0.25f, 0.5f);

        wobbling = true;
    }

    public void Pressed()
    {
        Animate();
    }

    public void Animate()
    {
        // Unity's null check catches a destroyed card. The clicked flag makes a second press do
        // nothing until Reset or Init clears it.
        if (this == null || this.gameObject == null || clicked)
            return;

        clicked = true;

        if (controller != null && _rarityFx != null)
            _rarityFx.SetActive(true);

        // These values replace the ones from Wobble, so any wobble still running continues with
        // the wider 6–9 range.
        valueX = Random.Range(6f, 9f);
        valueY = Random.Range(6f, 9f);

        LeanTween.moveLocal(gameObject, initialPos, tRotate);

        if (controller == null)
        {

            if (delay == 0)
            {
                // useEstimatedTime lets the rotation run even when Time.timeScale is zero.
                LeanTween.rotateLocal(gameObject, Vector3.up * 180, tRotate).useEstimatedTime = true;
            }
            else
            {
                StartCoroutine("WaitForEffectRotate");
            }
        }
        else
        {
            StartCoroutine("WaitForEffect");
        }
    }

    private IEnumerator WaitForEffectRotate()
    {
        yield return StartCoroutine(Tools.WaitForRealSeconds(delay));

        LeanTween.rotateLocal(this.gameObject, Vector3.up * 180, tRotate).useEstimatedTime = true;
    }

    /// <summary>
    /// The steps run one after another: the rarity effect for 1.33 s with a sound at the particle
    /// playback speed, then the stars effect for 1 s, then the turn. These waits use scaled time.
    /// </summary>
    private IEnumerator WaitForEffect()
    {
        if (_rarityFx != null)
        {
            float speed = _rarityFx.GetComponent<ParticleSystem>().playbackSpeed;

            SoundManager.instance.playSound(Sounds.SID_REWARD_FX_MIDDLE, speed, false);

            yield return new WaitForSeconds(1.33f);

            Destroy(_rarityFx);
        }

        //ANIMATE STARS VFX
        if (_starsFx != null)
        {
            _starsFx.SetActive(true);

            yield return new WaitForSeconds(1f);

            Destroy(_starsFx);
        }

        wobbling = false;
        LeanTween.rotate(this.gameObject, Vector3.up * 180, tRotate);
        // A maximum-subcategory part gets a glow sprite placed at the card's position. It goes
        // first among the parent's children so it draws behind the cards, and it takes the border
        // colour.
        if (TitanPart.PartIsMaximumSubCategory(ptp))
        {
            GameObject go = ObjectsInstantiator.LoadObject(SharedEffectsManager.Instance.spriteGlow);
            go.transform.SetParent(transform.parent);
            go.transform.SetSiblingIndex(0);
            go.transform.localScale = Vector3.one;
            go.transform.position = transform.position;
            go.GetComponent<GlowSprite>().color = border.color;
            GLOWS.Add(go);
        }

        yield return new WaitForSeconds(0.63f);

        // After a 0.63 s wait, a celebration popup is shown if one is set, with PieceTurned as its
        // callback. Otherwise the controller is notified directly, so PieceTurned reaches the
        // controller once either way.
        if (celebration != null && celebration.celebrationType != PieceCelebrationType.NONE)
            ShowCelebration();
        else if (controller != null)
            controller.PieceTurned();
    }

    public void ShowCelebration()
    {
        if (celebration.celebrationType != PieceCelebrationType.NONE)
            PopupManager.Instance.ShowCelebrationPopup(celebration, transform.parent.gameObject, PieceTurned);
    }

    public void PieceTurned()
    {
        if (controller != null)
            controller.PieceTurned();
    }

    /// <summary>
    /// Returns the card face-down and unclicked so Animate can run again. Wobbling and effect
    /// objects are left as they are.
    /// </summary>
    public void Reset()
    {
        this.gameObject.transform.localRotation = Quaternion.identity;
        clicked = false;
        back.gameObject.SetActive(true);
        border.gameObject.SetActive(false);
        hidden = true;
    }
}
