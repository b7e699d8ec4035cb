/*
 * Shows the target while the pointer is held down on this object's collider and hides it again on
 * release.
 */
using UnityEngine;

public class ShowHideOnPress : MonoBehaviour
{
  public GameObject target;

  private void OnMouseDown() => this.target.gameObject.SetActive(true);

  private void OnMouseUp() => this.target.gameObject.SetActive(false);
}
