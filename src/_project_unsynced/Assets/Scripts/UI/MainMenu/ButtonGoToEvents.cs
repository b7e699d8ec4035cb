/*
 * Drives the PvE event button. Init stores the events manager and builds the view. Each frame
 * Update checks whether the event's started state has changed. If it has, the view is rebuilt; if
 * not, only the countdown and progress bar advance. An available event shows its localized name
 * and the titan named in the description, with the planet image in colour. Otherwise the image
 * gets the shared disabled material and the texts switch to the next-event wording.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonGoToEvents : MonoBehaviour
{
    private const string kEventAvailableTime = "tid_pveevent_ongoingeventtime";
    private const string kTimeToNextEvent = "tid_pveevent_nexteventtime";
    private const string kEventFinishedDesc = "tid_pveevent_eventfinisheddesc";
    private const string kEventNameFormat = "tid_pveevent_name_{0}";
    private const string kEventDesc = "tid_pveevent_desc";

    public Image PlanetImg;
    public Slider ProgressBar;
    public Text EventNameTxt;
    public Text EventDescriptionTxt;
    public Text TimerUpperTxt;
    public Text TimeTxt;

    private PVEEventsManager _pveEventsManager;
    private PVEEventData _currentEvent;
    private bool _wasEventAvailable;

    void OnDestroy()
    {
        ProgressBar = null;
        EventNameTxt = null;
        EventDescriptionTxt = null;
        TimerUpperTxt = null;
        TimeTxt = null;
    }

    public void Init(PVEEventsManager pveEventsManager)
    {
        _pveEventsManager = pveEventsManager;
        UpdateEventView();
    }

    private void Update()
    {
        // _wasEventAvailable records the state from the last rebuild, so a start or end is noticed
        // within one frame.
        if (_pveEventsManager.HasEventStarted() != _wasEventAvailable)
        {
            UpdateEventView();
        }
        else
        {
            int timeLeft = (int)_pveEventsManager.GetRemainingTime();
            // The bar starts at a 0.12 floor and grows as time runs out. With 3600 s left of a
            // 7200 s event, the value is 0.12 + 0.5 = 0.62. The Slider clamps values above its
            // maximum.
            ProgressBar.value = 0.12f + (1f - (timeLeft / (float)_pveEventsManager.GetEventTime()));
            TimeTxt.text = Utils.SecondsToDHMS(timeLeft);
        }
    }

    private void UpdateEventView()
    {
        _currentEvent = _pveEventsManager.GetCurrentEventData();
        _wasEventAvailable = _pveEventsManager.HasEventStarted();

        LocalizationManager lManager = LocalizationManager.Instance;
        // The event name is shown only while an event is running; the else branch leaves
        // EventNameTxt unchanged, only hidden.
        EventNameTxt.gameObject.SetActive(_wasEventAvailable);
        if (_wasEventAvailable)
        {
            // The event's TitanId indexes GameDataManager's titanTypes to get the name used in the
            // description format.
            string titanName = GameDataManager.Instance.titanTypes[_currentEvent.TitanId].name;
            PlanetImg.material = null; //FIX: Force available event Image to be displayed in color
            EventNameTxt.text = lManager.GetText(string.Format(kEventNameFormat, _currentEvent.EventId));
            EventDescriptionTxt.text = string.Format(lManager.GetText(kEventDesc), titanName);
            TimerUpperTxt.text = lManager.GetText(kEventAvailableTime);
        }
        else
        {
            PlanetImg.material = SharedImagesManagerEx.Instance.disabledUI;
            EventDescriptionTxt.text = lManager.GetText(kEventFinishedDesc);
            TimerUpperTxt.text = lManager.GetText(kTimeToNextEvent);
        }
    }
}
