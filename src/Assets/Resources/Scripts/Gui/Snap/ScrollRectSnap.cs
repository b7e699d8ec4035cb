/*
 * Snaps a ScrollRect horizontally so a chosen hangar item ends at the screen centre. MoveTo sets
 * target and LerpH, and UpdateInternal then nudges horizontalNormalizedPosition toward the target
 * each frame. When the target's first child crosses the centre, it selects the target on the
 * hangar controller and corrects the overshoot. Beginning a drag cancels snapping and clears the
 * selection. When allianceHangarController is set, UpdateInternal does nothing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectSnap : BaseRectSnap
{
    // Custom dependencies.
    // If the snap view, has custom controllers (when building star map) we should use the custom
    // controller, instead of the common HangarController.
    public IHangarController allianceHangarController;

    // Config
    [Tooltip("how many screens or pages are there within the content (steps)")]
    public int screens = 1;
    [Tooltip("Snap horizontally")]
    public bool snapInH = true;

    // Common hangar dependency
    public HangarController hangarController;
    private ScrollRect scroll;
    public float[] points;

    // How quickly the GUI snaps to each panel
    [Tooltip("How quickly the GUI snaps to each panel")]
    public float snapSpeed;
    public bool LerpH;
    public bool moving;
    public float value;
    public GameObject target;
    public float dis;
    public bool oneTitan;
    protected override void OnDestroy()
    {
        target = null;
        allianceHangarController = null;
        hangarController = null;
        scroll = null;
    }

    /// <summary>
    /// Must run before the first Update, because UpdateInternal reads scroll. It also resets the
    /// view to the left edge.
    /// </summary>
    public override void Init()
    {
        scroll = gameObject.GetComponent<ScrollRect>();
        scroll.horizontalNormalizedPosition = 0;
    }


    IEnumerator MoveToInit(GameObject initTitan)
    {
        moving = true;
        yield return new WaitForEndOfFrame();
        target = initTitan;
        LerpH = true;
    }


    // Updated to be suited for Scroll Rects..
    protected override void UpdateInternal()
    {
        // Skip for alliance hangars...
        if(allianceHangarController != null) return;

        value = scroll.horizontalNormalizedPosition;

        if (LerpH && target != null)
        {
            //  The scroll rect center... screen center...
            Vector2 cP = RectTransformUtility.WorldToScreenPoint( Camera.main, target.transform.GetChild(0).position);
            float x0 =  cP.x;

            dis = cP.x - Screen.width / 2f;

            // The content moves toward the side the target is on, at a fixed rate in normalized
            // units per second.
            float dir = (dis > 0) ? 1 : -1;

            float posH0 = scroll.horizontalNormalizedPosition;
            scroll.horizontalNormalizedPosition += dir * snapSpeed * Time.deltaTime;
            float posH1 = scroll.horizontalNormalizedPosition;

            cP = RectTransformUtility.WorldToScreenPoint( Camera.main, target.transform.GetChild(0).position);
            float x1 = cP.x;

            dis = cP.x - Screen.width / 2f;

            // change direction ;
            if ((dir > 0 && dis < 0) || (dir < 0 && dis > 0))
            {
                if(allianceHangarController != null)
                {
                }else
                {
                    hangarController.SetSelected(target);
                }

                LerpH = false;
                target = null;
 
                // This is a linear correction. If a step of +0.01 moved the item by -20 px (ratio
                // -2000) and it ended 10 px left of centre, then m = 10 / -2000 = -0.005, which
                // moves it back onto the centre.
                float dP = posH1 - posH0 ;
                float dX = x1 - x0;
                float ratio = dX / dP;
                float m = ((Screen.width / 2f) - x1) / ratio;
                scroll.horizontalNormalizedPosition += m ;

            }
        }

        if (LerpH && !moving)
        {
            // Once the horizontal scroll velocity is below 200 and no target is set, the
            // controller's centred item becomes the target.
            if (Mathf.Abs(scroll.velocity.x) < 200)
            {
                if (target == null)
                {
                    // allianceHangarController or simple hangar?...
                    if(allianceHangarController != null)
                    {
                        target = allianceHangarController.GetCentered();
                    }else
                    {
                        target = hangarController.GetCentered();
                    }
                }

                LerpH = true;
                moving = false;
            }
        }
    }

	protected override void OnEndDragInternal()
	{
		moving = false;
	}
	
	/// <summary>
	/// Starting a drag cancels any snap in progress and clears the selection in whichever hangar
	/// controller is used.
	/// </summary>
	protected override void OnBeginDragInternal()
	{
		LerpH = false;
		moving = true;
        
		target = null;

        // allianceHangarController or simple hangar?...
        if(allianceHangarController != null)
        {
            allianceHangarController.ClearSelected();
        }else
        {
            hangarController.ClearSelected();    
        }

	}
	
	/// <summary>
	/// Setting moving to false lets UpdateInternal start stepping toward go on the next frame.
	/// </summary>
	public override void MoveTo(GameObject go)
	{
		target = go ;
		LerpH = true;
		moving = false;
	}
}
