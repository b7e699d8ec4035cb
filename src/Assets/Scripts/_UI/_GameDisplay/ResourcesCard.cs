/*
 * Drives a flip card that reveals a titanium, uranium or credits reward. Init shows exactly one
 * resource's pair of objects (indices 0 and 1), then either lays the card face down or shows it
 * face up already turned. Pressed starts a 180-degree Y flip, at once or after a real-time delay,
 * and Update swaps the visible side as the rotation passes the halfway value. clicked makes every
 * press after the first do nothing.
 */
using System.Collections;
using UnityEngine;

public class ResourcesCard : MonoBehaviour
{
  public GameObject back;
  public GameObject front;
  public GameObject[] titaniumObjs;
  public GameObject[] uraniumObjs;
  public GameObject[] creditsObjs;
  private float delay;
  public bool clicked;
  /// <summary>
  /// True for cards that start face down; only these swap sides in Update.
  /// </summary>
  private bool hidden = true;
  private float tRotate = 0.3f;

  public void Init(int t, int u, int c, bool hidden = false, float animSpeed = 0.3f, float delay = 0.0f)
  {
    this.delay = delay;
    this.tRotate = animSpeed;
    this.hidden = hidden;
    // Only which resource shows is chosen here, by priority titanium, then uranium, then credits:
    // t=0, u=5, c=100 shows uranium, and all three at zero show credits. Both objects of each
    // resource are toggled together.
    if (t > 0)
    {
      this.titaniumObjs[0].SetActive(true);
      this.titaniumObjs[1].SetActive(true);
      this.uraniumObjs[0].SetActive(false);
      this.uraniumObjs[1].SetActive(false);
      this.creditsObjs[0].SetActive(false);
      this.creditsObjs[1].SetActive(false);
    }
    else if (u > 0)
    {
      this.titaniumObjs[0].SetActive(false);
      this.titaniumObjs[1].SetActive(false);
      this.uraniumObjs[0].SetActive(true);
      this.uraniumObjs[1].SetActive(true);
      this.creditsObjs[0].SetActive(false);
      this.creditsObjs[1].SetActive(false);
    }
    else
    {
      this.titaniumObjs[0].SetActive(false);
      this.titaniumObjs[1].SetActive(false);
      this.uraniumObjs[0].SetActive(false);
      this.uraniumObjs[1].SetActive(false);
      this.creditsObjs[0].SetActive(true);
      this.creditsObjs[1].SetActive(true);
    }
    // Face-down cards get no rotation reset here, unlike in PilotCardUI, so they keep their
    // current orientation.
    if (hidden)
    {
      if ((Object) this.back != (Object) null)
      {
        this.clicked = false;
        this.back.gameObject.SetActive(true);
        this.front.gameObject.SetActive(false);
      }
    }
    else
    {
      // Without a back object a face-up card is left unrotated and its state unchanged.
      if (!((Object) this.back != (Object) null))
        return;
      this.clicked = true;
      this.front.gameObject.SetActive(true);
      this.transform.localRotation = Quaternion.Euler(Vector3.up * 180f);
      this.back.gameObject.SetActive(false);
    }
  }

  private void Update()
  {
    if (!this.clicked || !this.hidden)
      return;
    // The back shows while rotation y > -0.5 and the front once y < -0.5, i.e. after roughly 60
    // degrees of the flip.
    this.back.gameObject.SetActive((double) this.transform.localRotation.y > -0.5);
    this.front.gameObject.SetActive((double) this.transform.localRotation.y < -0.5);
  }

  private IEnumerator WaitForEffectRotate()
  {
    // Waits delay seconds through Tools.WaitForRealSeconds before running the same flip tween as
    // the no-delay path.
    yield return (object) this.StartCoroutine(Tools.WaitForRealSeconds(this.delay));
    LeanTween.rotateLocal(this.gameObject, Vector3.up * 180f, this.tRotate).useEstimatedTime = true;
  }

  public void Pressed()
  {
    if (this.clicked)
      return;
    SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    this.clicked = true;
    // Only an exact zero delay flips immediately; any other value uses the coroutine.
    if ((double) this.delay == 0.0)
      LeanTween.rotateLocal(this.gameObject, Vector3.up * 180f, this.tRotate).useEstimatedTime = true;
    else
      this.StartCoroutine("WaitForEffectRotate");
  }
}
