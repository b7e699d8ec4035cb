using System;
using UnityEngine;

// Hides its object on the next tap and calls callback.
public class HideOnTap : MonoBehaviour
{
    public Action callback;

    void Update()
    {
        if (Input.touchCount == 0 || Input.GetTouch(0).phase != TouchPhase.Began)
            return;
        gameObject.SetActive(false);
        if (callback != null)
            callback();
    }
}
