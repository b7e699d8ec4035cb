/*
 * A blocking overlay with a text label. Init shows a localized string, and ShowMsg either hides
 * the overlay at once (delay 0) or shows raw text and hides it after the delay, using a named
 * coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BlockerMessager : MonoBehaviour
{
    public Text text;

    #region CLEANUP
    void OnDestroy()
    {
        text = null;
    }

    #endregion


    public void Init(string msg)
    {
        text.text = LocalizationManager.Instance.GetText(msg);
    }

    public void ShowMsg(string msg, float delay = 0)
    {
        // A delay of zero hides the overlay immediately and leaves the text unchanged.
        if (delay == 0)
        {
            StopCoroutine("WaitTillHide");
            gameObject.SetActive(false);
            return;
        }

        StopCoroutine("WaitTillHide");
        // The hide timer starts only while the object is active, since coroutines cannot start on
        // an inactive object. Otherwise only the text changes.
        if (gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            StartCoroutine("WaitTillHide", delay);
        }
        text.text = msg;
    }

    IEnumerator WaitTillHide(float delay)
    {
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(false);
    }

}
