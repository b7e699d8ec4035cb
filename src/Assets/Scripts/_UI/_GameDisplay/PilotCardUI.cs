/*
 * Drives a two-sided pilot card that flips 180 degrees around Y to reveal its front. Init either
 * lays it face down, ready to flip, or shows it face up, and always sets the pilot photo. Pressed
 * plays a click and starts the flip, either at once or after a real-time delay through a
 * coroutine. While the flip runs, Update swaps which side is visible. clicked makes every press
 * after the first do nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PilotCardUI : MonoBehaviour
{
  public Image icon;
  public GameObject back;
  public GameObject front;
  private float delay;
  public bool clicked;
  /// <summary>
  /// True when the card started face down; Update swaps sides only for such cards.
  /// </summary>
  private bool hidden = true;
  private float tRotate = 0.3f;

  public void Init(string pilot, bool hidden = false, float animSpeed = 0.3f, float delay = 0.0f)
  {
    this.delay = delay;
    this.tRotate = animSpeed;
    this.hidden = hidden;
    if (hidden)
    {
      // Without a back object the card's state is left as is, and only the icon is set.
      if ((Object) this.back != (Object) null)
      {
        this.clicked = false;
        this.back.gameObject.SetActive(true);
        this.front.gameObject.SetActive(false);
        this.transform.localRotation = Quaternion.identity;
      }
    }
    else if ((Object) this.back != (Object) null)
    {
      this.clicked = true;
      this.front.gameObject.SetActive(true);
      // Face-up cards are turned to 180 degrees so they match the end of a flip.
      this.transform.localRotation = Quaternion.Euler(Vector3.up * 180f);
      this.back.gameObject.SetActive(false);
    }
    this.icon.sprite = SharedImagesManagerEx.Instance.GetPilotPhotoCard(pilot);
  }

  private void Update()
  {
    if (!this.clicked || !this.hidden)
      return;
    // For a turn around Y the quaternion y magnitude is sin(angle/2), which reaches 0.5 at 60
    // degrees; the back shows while y > -0.5 and the front once y < -0.5.
    this.back.gameObject.SetActive((double) this.transform.localRotation.y > -0.5);
    this.front.gameObject.SetActive((double) this.transform.localRotation.y < -0.5);
  }

  private IEnumerator WaitForEffectRotate()
  {
    // Waits delay seconds through Tools.WaitForRealSeconds before starting the same tween that
    // Pressed uses when there is no delay.
    yield return (object) this.StartCoroutine(Tools.WaitForRealSeconds(this.delay));
    LeanTween.rotateLocal(this.gameObject, Vector3.up * 180f, this.tRotate).useEstimatedTime = true;
  }

  public void Pressed()
  {
    Debug.Log((object) this.clicked);
    if (this.clicked)
      return;
    SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    this.clicked = true;
    // Only an exact zero delay flips at once; any other value goes through the coroutine.
    if ((double) this.delay == 0.0)
      LeanTween.rotateLocal(this.gameObject, Vector3.up * 180f, this.tRotate).useEstimatedTime = true;
    else
      this.StartCoroutine("WaitForEffectRotate");
  }

  /// <summary>
  /// Returns the card to face down so Pressed can flip it again; unlike Init it needs both back and
  /// front to be set.
  /// </summary>
  public void Reset()
  {
    this.gameObject.transform.localRotation = Quaternion.identity;
    this.clicked = false;
    this.hidden = true;
    this.back.gameObject.SetActive(true);
    this.front.gameObject.SetActive(false);
  }
}
