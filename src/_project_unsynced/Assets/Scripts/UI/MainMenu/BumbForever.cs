/*
 * Pulses this object's scale while animating. The scale factor is 1 + 0.1·|cos(time·blinkSpeed)|,
 * so it swings between 1 and 1.1 with a period of π/blinkSpeed, about 1.05 s at the default 3.
 * StopAnim restores unit scale.
 */
using UnityEngine;

public class BumbForever : MonoBehaviour
{

    private bool animating;
    public float blinkSpeed = 3;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

        if (animating)
            this.gameObject.transform.localScale = Vector3.one * (1 + Mathf.Abs(Mathf.Cos(Time.time * blinkSpeed)) * .1f);
    }

    public void StartAnim()
    {
        animating = true;
    }

    public void StopAnim()
    {
        this.gameObject.transform.localScale = Vector3.one;
        animating = false;
    }

}
