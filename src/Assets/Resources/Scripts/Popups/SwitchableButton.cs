/*
 * A toggle that shows one of two images and tints its extra graphics to match. Pressing it can
 * only turn it on. It is turned off only through SetInactive, which its controller calls when
 * another button is chosen.
 */
using UnityEngine;
using UnityEngine.UI;
public class SwitchableButton : MonoBehaviour 
{
	public bool active;
	public Image activeImage;
	public Image inactiveImage;
    
	private SwitachableButtonsController controller;
	public Graphic[] elements;
	public Color activeColor = Color.white;
	public Color inactiveColor = Color.black;
	
	void Start () {
		this.RefreshImage();
	}
	
	public void Pressed()
	{
		// Pressing an already active button does nothing, so clicking can never leave a group with
		// nothing selected.
		if(!this.active)
		{
			this.active = !this.active;
			this.RefreshImage();
			if(this.controller != null)
			{
				this.controller.SetCurrent(this);
			}
		}
		
	}
	public void RefreshImage()
	{
		activeImage.gameObject.SetActive(this.active);
		inactiveImage.gameObject.SetActive(!this.active);
		
		// Every Graphic in elements takes activeColor or inactiveColor; an empty array changes
		// nothing.
		foreach(Graphic g in this.elements)
		{
			g.color = this.active ? this.activeColor: this.inactiveColor;
		}
	}
	
	public void SetInactive()
	{
		this.active = false;
		this.RefreshImage();
	}
	
	public void SetController(SwitachableButtonsController aController)
	{
		this.controller = aController;
	}
    
    void OnDestroy()
    {
        CleanUpUtils.CleanUp( ref activeImage );
        CleanUpUtils.CleanUp( ref inactiveImage );
        controller = null;
    }
}
