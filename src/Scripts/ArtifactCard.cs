/*
 * Shows an artifact as a card that can start face down and flip once to reveal it. Init sets the
 * icon, the frame colour and which side faces up. Pressed starts the flip tween, after an optional
 * delay. Update swaps the back and front during the flip, and Reset turns the card face down again
 * for reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ArtifactCard : MonoBehaviour
{
	public Image rarityFrame;
	public Image icon;
	public GameObject back;
	public GameObject front;
	private float delay;

	private bool hidden = true;
	public bool clicked;
	private float tRotate = 0.3f;

	// Use this for initialization
	public void Init (Artifact artifact, bool aHidden = false, float animSpeed = 0.3f, float delay = 0)
	{
		this.delay = delay;
		tRotate = animSpeed;
		hidden = aHidden;
		// A hidden card waits face down for Pressed. A shown card is marked clicked and turned to
		// 180 degrees, so Pressed returns early and Update leaves it alone.
		if (hidden){
			if(back != null)
			{
				clicked = false;
				back.gameObject.SetActive(true);
				front.gameObject.SetActive(false);
			}
			
		}else{
			if(back != null)
			{
				clicked = true;
				front.gameObject.SetActive(true);
				transform.localRotation = Quaternion.Euler(Vector3.up*180);
				back.gameObject.SetActive(false);
			}
		}

		icon.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon (artifact.rarity);
		rarityFrame.color = Artifact.GetRarityColor (artifact);
	}
	
	// Update is called once per frame
	void Update () {
		// Only a hidden card that is being flipped swaps sides here, and the side is read from the
		// y component of the rotation quaternion.
		if(clicked && hidden)
		{
			back.gameObject.SetActive(transform.localRotation.y > -0.5f);
			front.gameObject.SetActive(transform.localRotation.y < -0.5f);
		}
	}

	IEnumerator WaitForEffectRotate ()
	{
			yield return StartCoroutine (Tools.WaitForRealSeconds (delay));
			LeanTween.rotateLocal (this.gameObject, Vector3.up*180, tRotate).useEstimatedTime=true;
	}

	public void Pressed ()
	{
		if (clicked) {
			return;
		}

		SoundManager.instance.PlayClick (ButtonClicks.NORMAL);
		clicked = true;

		if (delay == 0) {
			LeanTween.rotateLocal (gameObject, Vector3.up * 180, tRotate).useEstimatedTime = true;
		} else {
			// The coroutine is started by name, so renaming WaitForEffectRotate would break the
			// delayed flip without a compile error.
			StartCoroutine ("WaitForEffectRotate");
		}
	}

	public void Reset ()
	{
		// Puts the card back face down and not clicked, so Pressed can flip it again.
		this.gameObject.transform.localRotation = Quaternion.identity;
		clicked = false;
		hidden = true;
		back.gameObject.SetActive (true);
		front.gameObject.SetActive (false);
	}
}
