/*
 * Handles the flip of an XP card. Init picks face down or face up. Pressed plays a click and turns
 * the card 180 degrees about Y, once. Update swaps the visible face during the turn, but only for
 * cards that started face down.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class XpCard : MonoBehaviour 
{
	public GameObject back, front;

	private float delay;

	public bool clicked;
	private bool hidden = true;
	private float tRotate = 0.3f;

	public void Init(bool hidden = false, float animSpeed = 0.3f, float delay = 0) 
	{
		this.delay = delay;
		this.tRotate = animSpeed;

		this.hidden = hidden;
		// If back is unassigned, Init only stores the timing and the hidden flag and touches no
		// objects.
		if (hidden)
		{
			if (back != null)
			{
                clicked = false;
				back.gameObject.SetActive(true);
				front.gameObject.SetActive(false);
			}
		} else
			if (back != null)
            {
                clicked = true;
                front.gameObject.SetActive(true);
                transform.localRotation = Quaternion.Euler(Vector3.up * 180);
                back.gameObject.SetActive(false);
			}
	}
	
	void Update()
	{
		if (clicked && hidden)
		{
            // Compares the quaternion's y component, not degrees: back shows above -0.5 and front
            // below it.
            back.gameObject.SetActive((transform.localRotation.y > -0.5f));
            front.gameObject.SetActive((transform.localRotation.y < -0.5f));      
		}
	}

    IEnumerator WaitForEffectRotate()
    {
        yield return StartCoroutine(Tools.WaitForRealSeconds(this.delay));
        LeanTween.rotateLocal(this.gameObject, Vector3.up * 180, this.tRotate).useEstimatedTime = true;
    }

    public void Pressed()
    {
        if (clicked)
        	return;
        
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        clicked = true;
        
        
        // A zero delay rotates at once. Otherwise the coroutine first waits delay seconds through
        // Tools.WaitForRealSeconds.
        if (this.delay == 0)
        {
            LeanTween.rotateLocal(gameObject, Vector3.up * 180, this.tRotate).useEstimatedTime = true;
        } else
            StartCoroutine("WaitForEffectRotate");
    }
}
