/*
 * Shows a countdown bar for a timed box and cycles three lights. Init stores the box data,
 * computes the end as start plus duration and restarts the light animation. Each frame Update
 * refreshes the timer. Once the end has passed, it refreshes the main menu bars and hides itself.
 * Pressing the bar opens the time box in the main menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class TimeBoxBar : MonoBehaviour
{

    public Image imgIllustration;
    public Text lblTimer;
    public GameObject light1;
    public GameObject light2;
    public GameObject light3;

    int endTs;
    int startTs;

    public TimeBoxData boxData;

    public void Init(TimeBoxData aBoxData)
    {
        this.boxData = aBoxData;

        this.startTs = boxData.startTS;
        this.endTs = startTs + boxData.duration;

        light1.SetActive(false);
        light2.SetActive(false);
        light3.SetActive(true);
        // Stopping by name first keeps repeated Init calls from running several animations at
        // once. Stopping by string only affects coroutines started by string, so both calls use
        // the name.
        StopCoroutine("Animation");
        StartCoroutine("Animation");
    }

    IEnumerator Animation()
    {
        int step = 1;
        while (true)
        {
            // Each step lasts 0.9 seconds and lights 1, 2 and 3 in turn before repeating.
            yield return new WaitForSeconds(0.9f);
            switch (step)
            {
                case 1:
                    light1.SetActive(true);
                    light2.SetActive(false);
                    light3.SetActive(false);
                    ++step;
                    break;
                case 2:
                    light1.SetActive(false);
                    light2.SetActive(true);
                    light3.SetActive(false);
                    ++step;
                    break;
                case 3:
                    light1.SetActive(false);
                    light2.SetActive(false);
                    light3.SetActive(true);
                    step = 1;
                    break;
            }
        }
    }

    void Update()
    {
        int now = Utils.GetTimestamp();
        lblTimer.text = Utils.SecondsToDHMS(endTs - now);
        // The bar closes only once the time is strictly past the end, so at exactly zero the timer
        // still shows.
        if (endTs - now < 0)
        {
            this.Close();
        }
    }

    void Close()
    {
        MainMenuController.Instance.RefreshBars();
        this.gameObject.SetActive(false);
    }

    public void Pressed()
    {
        MainMenuController.Instance.ShowTimeBox();
    }
}
