/*
 * Shows one pilot slot in the academy selector. Init fills either an empty view or a pilot view,
 * with a background tinted by the pilot's titan class, and Refresh greys the photo, background and
 * medal when the pilot is unavailable. Pressed forwards the slot to the controller only when it is
 * available.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINewAcademyPilot : MonoBehaviour
{
    public GameObject locked;
    public Image img;
    public GameObject[] medals;
    public string pilot;
    public GameObject empty;
    public GameObject root;
    public Image bgNormal;
    public Image bgBest;
    public Image bgWorst;
    public GameObject BadgeGrp;
    public Text BadgeTxt;

    AcademyController _controller;
    bool _isAvailable;

    public bool inSelector = true;

    /// <summary>
    /// Shows the badge with the count when the value is positive and hides it otherwise; a hidden
    /// badge keeps its old text. Setting the same text and visibility again returns early.
    /// </summary>
    public int BadgeValue
    {
        set
        {
            if (BadgeGrp == null) return;

            string txt = value.ToString();
            if (txt == BadgeTxt.text && BadgeGrp.activeSelf == (value > 0)) return;	// already set.

            bool b = value > 0;
            BadgeGrp.SetActive(b);
            if (b)
                BadgeTxt.text = txt;
        }
    }

    void Awake()
    {
        if (locked != null)
        {
            locked.SetActive(false);
        }
    }

    public void Init(string aPilot, bool isAvailable, int pilotMedals, AcademyController aController = null)
    {
        _controller = aController;
        pilot = aPilot;

        if (string.IsNullOrEmpty(aPilot))
        {
            empty.gameObject.SetActive(true);
            root.gameObject.SetActive(false);
        }
        else
        {
            if (bgNormal != null)
            {
                bgNormal.gameObject.SetActive(true);
                // The class colour comes from the titan data linked to this pilot name.
                TitanClass titanClass = GameDataManager.Instance.GetTitanDataByPilotName(pilot).titanClass;
                bgNormal.color = Utils.GetColorByClass(titanClass);
            }

            if (bgBest != null)
            {
                bgBest.gameObject.SetActive(false);
            }

            if (bgWorst != null)
            {
                bgWorst.gameObject.SetActive(false);
            }

            empty.gameObject.SetActive(false);
            root.gameObject.SetActive(true);
            img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(aPilot);
            Refresh(isAvailable, pilotMedals);
        }

        // The badge always starts hidden; callers show it through BadgeValue.
        if (BadgeGrp != null)
        {
            BadgeGrp.SetActive(false);
        }
    }

    public void Pressed()
    {
        if (_controller != null && _isAvailable)
        {
            _controller.SelectPilot(this);
        }
    }

    void OnDestroy()
    {
        locked = null;
        CleanUpUtils.CleanUp(ref img);
        medals = null;
        _controller = null;
    }

    public void Refresh(bool isAvailable, int pilotMedals)
    {
        _isAvailable = isAvailable;

        // A null material means the normal look; unavailable pilots get the shared disabled
        // material.
        Material material = _isAvailable ? null : SharedImagesManagerEx.Instance.disabledUI;

        img.material = material;

        if (bgNormal != null)
        {
            bgNormal.material = img.material;
        }

        // Medal slots are numbered from 1, so only the medal at index pilotMedals - 1 is shown; 0
        // or a value past the array shows none.
        int m = 1;
        foreach (GameObject medal in medals)
        {
            medal.SetActive(pilotMedals == m);
            ++m;

            if (medal.activeSelf)
            {
                // Only the shown medal's child images take the material.
                Image[] childs = medal.GetComponentsInChildren<Image>();
                for (int i = 0, iMax = childs.Length; i < iMax; ++i)
                {
                    childs[i].material = material;
                }   
            }
        }
    }
}
