/*
 * Shows a building's progress as a label that fades back and forth between two views. Start binds
 * the component to either the forge or an extractor, and turns itself off for any other building
 * type. Each Update recomputes the progress and switches between the unfinished and finished
 * objects. While progress is unfinished, it starts one self-restarting coroutine that cross-fades
 * View1 and View2 every DelayBetweenStates seconds. CancelCoroutines stops that loop and both
 * fades.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TimerSwitcher : MonoBehaviour
{
    private const float FADE_SPEED = 5.0f;

    public Text ValueTxt;
    public CanvasGroupFader View1Fader;
    public CanvasGroupFader View2Fader;
    public GameObject UnfinishedView;
    public GameObject FinishedView;
    public BuildingType BuildingType;
    public float DelayBetweenStates = 2.0f;

    private bool _isFirstViewShown;
    private Coroutine _mainCoroutine;
    private Coroutine _view1Coroutine;
    private Coroutine _view2Coroutine;
    private ForgeBuilding _forge;
    private ForgeCost _freeForgeCost;
    private IExtractorBuilding _extractor;

    void Start()
    {
        switch (BuildingType)
        {
            case BuildingType.FORGE:
                _forge = PlayerManager.Instance.player.forge;
                // The wait time comes from the forge box that GetCurrentFree selects.
                _freeForgeCost = GameDataManager.Instance.forgeBoxes[PlayerManager.Instance.player.GetCurrentFree()].forgeCost;
                break;
            case BuildingType.EXTRACTOR_T:
                case BuildingType.EXTRACTOR_U:
                // Both extractor types share this path; a building that is not an
                // IExtractorBuilding leaves _extractor null, and Update then does nothing.
                _extractor = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType) as IExtractorBuilding;
                break;
            default:
                Debug.LogError("Building '" + BuildingType.ToString() + "' not supported!");
                gameObject.SetActive(false);
                return;
        }
    }

    void OnDisable()
    {
        // Clearing the handles here means the next enabled Update goes through StartSwitching
        // again, which resets the alphas.
        CancelCoroutines();
    }

    void OnDestroy() // Clear references
    {
        ValueTxt = null;
        View1Fader = null;
        View2Fader = null;
        UnfinishedView = null;
        FinishedView = null;

        _forge = null;
        _extractor = null;
    }

    void Update()
    {
        if (_forge != null)
        {
            // Time left is the stored forge_1 start plus the free wait time minus now. For
            // example, a start at 1000 with a wait of 600 leaves 100 seconds at time 1500.
            int startTs = PlayerManager.Instance.player.objTimestamps["forge_1"].AsInt;
            int secsRemaining = startTs + _freeForgeCost.waitTime - Utils.GetTimestamp();
            if(secsRemaining > 0)
            {
                UnfinishedView.SafeSetActive(true);
                FinishedView.SafeSetActive(false);
                ValueTxt.text = Utils.SecondsToTimer(secsRemaining);

                if(_mainCoroutine == null)
                {
                    StartSwitching();
                }
            }
            else
            {
                UnfinishedView.SafeSetActive(false);
                FinishedView.SafeSetActive(true);
                CancelCoroutines();
            }
        }
        else if(_extractor != null)
        {
            int gatheredAmount = _extractor.gathered();
            int maxAmount = _extractor.max();

            // Full means gathered equals max exactly; the label then reads, for example,
            // 1,200/5,000 while still filling.
            bool isGatheredFull = (gatheredAmount == maxAmount);

            UnfinishedView.SafeSetActive(!isGatheredFull);
            FinishedView.SafeSetActive(isGatheredFull);

            if(!isGatheredFull)
            {
                ValueTxt.text = gatheredAmount.ToString("n0") + "/" + maxAmount.ToString("n0");

                if(_mainCoroutine == null)
                {
                    StartSwitching();
                }
            }
        }
    }

    private void StartSwitching()
    {
        // Always starts with View1 fully visible and View2 hidden, so the first toggle after the
        // delay fades towards View2.
        _isFirstViewShown = true;
        View1Fader.cg.alpha = 1;
        View2Fader.cg.alpha = 0;

        _mainCoroutine = StartCoroutine(SwitchViewsCoroutine());
    }

    private IEnumerator SwitchViewsCoroutine()
    {
        yield return new WaitForSeconds(DelayBetweenStates);

        _isFirstViewShown = !_isFirstViewShown;

        if (_isFirstViewShown)
        {
            _view1Coroutine = StartCoroutine(View1Fader.StartFade(1, 0, FADE_SPEED, 0, null));
            _view2Coroutine = StartCoroutine(View2Fader.StartFade(0, 1, FADE_SPEED, 0, null));
        }
        else
        {
            _view1Coroutine = StartCoroutine(View1Fader.StartFade(0, 1, FADE_SPEED, 0, null));
            _view2Coroutine = StartCoroutine(View2Fader.StartFade(1, 0, FADE_SPEED, 0, null));
        }

        // Each pass starts a new copy of itself and keeps its handle, so CancelCoroutines always
        // stops the most recent loop.
        _mainCoroutine = StartCoroutine(SwitchViewsCoroutine());
    }

    private void CancelCoroutines()
    {
        if(_mainCoroutine != null)
                StopCoroutine(_mainCoroutine);
        _mainCoroutine = null;

        if(_view1Coroutine != null)
                StopCoroutine(_view1Coroutine);
        _view1Coroutine = null;

        if(_view2Coroutine != null)
                StopCoroutine(_view2Coroutine);
        _view2Coroutine = null;
    }
}
