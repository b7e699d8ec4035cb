/*
 * Keeps at most one button of its array active, like a radio group. Start keeps the first button
 * that begins active, switches off any later active ones and registers itself with every button.
 * SetCurrent, called by a pressed button, switches off every other active button.
 */
using UnityEngine;
using UnityEngine.UI;
public class SwitachableButtonsController : MonoBehaviour 
{
	public SwitchableButton[] buttons;
	private SwitchableButton current;
	
	void Start () 
	{
		this.current = null;
		foreach(SwitchableButton b in this.buttons)
		{
			if(this.current == null && b.active)
			{
				this.current = b;
			}else if(this.current != null && b.active)
			{
				b.SetInactive();
			}
			
			b.SetController(this);
		}
	}
    
    public void SetCurrent(SwitchableButton b)
    {
        this.current = b;
        if(buttons != null) {
            foreach(SwitchableButton bb in buttons)
            {
                if(bb.active && bb != current) {
                    bb.SetInactive();
                }
            }
        }
    }
    
    void OnDestroy()
    {
        CleanUpUtils.CleanUp(ref buttons);
        current = null;
    }
}
