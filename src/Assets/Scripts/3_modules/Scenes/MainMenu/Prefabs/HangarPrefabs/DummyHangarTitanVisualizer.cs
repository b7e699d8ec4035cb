/*
 * Stands in for a hangar titan card, recording calls as flags and loading the real visualizer
 * prefab only once its position is inside the viewport. PreInit stores the data, and PostInit arms
 * loading for a later frame. Update then loads or reactivates the real object through
 * CachingLoader, parents it here, replays a pending mini-tutorial request and reports the real
 * visualizer with this card's index through the OnSwitch callback. Reset hides the loaded object
 * and disarms loading until PostInit is called again.
 */
using System;
using UnityEngine;

public class DummyHangarTitanVisualizer : MonoBehaviour, ITitanVisualizable
{
    /// <summary>
    /// Bit flags record which calls have arrived; only PrepareForMiniTutorialTriggered is read
    /// back, to replay it on the loaded object.
    /// </summary>
    [Flags]
    private enum EInnerState
    {
        None = 0,
        PreInitTriggered = 0x1,
        PostInitTriggered = 0x2,
        ReInitTriggered = 0x4,
        RefreshTriggered = 0x8,
        RepairTriggered = 0x10,
        PrepareForMiniTutorialTriggered = 0x20
    }

    public GameObjectHolder titan;
    public bool isInCommonHangar = true;

    private Transform _transform;
    private int _index;

    private TitanCollectionData _collectionData;
    private IHangarController _hangarController;
    private bool _delayedShow;

    private Titan _titan;
    private EInnerState _state;

    private GameObject _go;
    private ITitanVisualizable _titanVisualizable;
    private bool _active = true;

    private Action<ITitanVisualizable, int> OnSwitch;
    /// <summary>
    /// Holds the frame of the last PostInit; 0 means loading is disarmed.
    /// </summary>
    private int _lastFrameCount;

    private string _loadTag;

    void OnDestroy()
    {
        OnSwitch = null;
        _go = null;
        _titan = null;
        _hangarController = null;
        _collectionData = null;
        _transform = null;
    }

    private void Awake()
    {
        _go = null;
        _state = EInnerState.None;
        _transform = transform;
    }

    private void Update()
    {
        // Waits until PostInit has run and a later frame has started, and stops after a load
        // (_active false) until Reset.
        if (!_active || _lastFrameCount <= 0 || _lastFrameCount == Time.frameCount)
        {
            return;
        }

        CheckAndLoadHelddObject();
    }

    private void CheckAndLoadHelddObject()
    {
        if (MathHelper.IsInViewport(_transform.position))
        {
            if (_go == null)
            {
                // The loader's callback passes the common-hangar flag to the loaded object's
                // visualizer; the data stored by PreInit is then forwarded before parenting.
                _go = GenericSingleton<CachingLoader>.Instance.LoadWithUniqueId(titan, name, false, true, false, OnPreInstantiate);
                _titanVisualizable = _go.GetComponent<ITitanVisualizable>();
                _titanVisualizable.PreInit(_collectionData, _hangarController, _delayedShow, _loadTag);

                Transform tolerated = _titanVisualizable.GetTransform();

                // The loaded object gets identity rotation, this card's scale and a zero offset,
                // so the real titan sits exactly where the dummy is.
                tolerated.localRotation = Quaternion.identity;
                tolerated.SetParent(_transform);
                tolerated.localScale = _transform.localScale;
                tolerated.localPosition = Vector3.zero;
                _titanVisualizable.PostInit();
                // A PrepareForMiniTutorial call received before loading is replayed once, and its
                // flag is cleared.
                if ((_state & EInnerState.PrepareForMiniTutorialTriggered) != 0)
                {
                    _titanVisualizable.PrepareForMiniTutorial();
                    _state &= ~EInnerState.PrepareForMiniTutorialTriggered;
                }
            }
            else
            {
                // The object was loaded before, so it is reactivated after a Reset and initialised
                // again without a new PreInit.
                if (!_go.activeSelf)
                {
                    _go.SetActive(true);
                }

                _titanVisualizable.PostInit();
                _titanVisualizable.ReInit();
            }

            if (OnSwitch != null)
            {
                OnSwitch(_titanVisualizable, _index);
            }

            // Clearing _active stops further viewport checks until Reset.
            _active = false;
        }
    }

    private void OnPreInstantiate(UnityEngine.Object obj)
    {
        ((GameObject) obj).GetComponent<ITitanVisualizable>().SetIsInCommonHangar(isInCommonHangar);
    }

    public void SetOnSwitchCallback(Action<ITitanVisualizable, int> onSwitch)
    {
        OnSwitch = onSwitch;
    }

    public bool IsInViewport()
    {
        return MathHelper.IsInViewport(_transform.position);
    }

    public bool IsInCommonHangar()
    {
        return isInCommonHangar;
    }

    public void SetIsInCommonHangar(bool isInCommonHangar)
    {
        this.isInCommonHangar = isInCommonHangar;
    }

    public int GetIndex()
    {
        return _index;
    }

    public void SetIndex(int i)
    {
        _index = i;
    }

    public void SetLoadTag(string loadTag)
    {
        _loadTag = loadTag;
    }

    public TitanCollectionData GetCollectionData()
    {
        return _collectionData;
    }

    public Titan GetTitan()
    {
        return _titan;
    }

    public GameObject GetPilotInfo()
    {
        return gameObject;
    }

    public void PreInit(TitanCollectionData collectionData, IHangarController controller, bool delayedShow = false, string loadTag = null)
    {
        _collectionData = collectionData;
        _hangarController = controller;
        _delayedShow = delayedShow;
        _state |= EInnerState.PreInitTriggered;
        _loadTag = loadTag;

        // Only the load tag is updated on an already loaded visualizer; the other values reach it
        // only when the object is first loaded.
        if (_titanVisualizable != null)
        {
            _titanVisualizable.SetLoadTag(_loadTag);
        }
    }

    public void Reset()
    {
        // Zero disarms Update until the next PostInit; any loaded object is hidden and _active is
        // re-armed so the object is shown again at the next viewport check.
        _lastFrameCount = 0;

        if (_go == null)
        {
            return;
        }

        if (_go.activeSelf)
        {
          _go.SetActive(false);
        }

        if (!_active)
        {
            _active = true;
        }
    }

    public void PostInit()
    {
        _state |= EInnerState.PostInitTriggered;
        _lastFrameCount = Time.frameCount;
    }

    public void ReInit()
    {
        _state |= EInnerState.ReInitTriggered;
    }

    public void RefreshData()
    {
        _state |= EInnerState.RefreshTriggered;
    }

    public void RepairPressed()
    {
        _state |= EInnerState.RepairTriggered;
    }

    public void PrepareForMiniTutorial()
    {
        _state |= EInnerState.PrepareForMiniTutorialTriggered;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public Transform GetTransform()
    {
        return _transform;
    }
}
