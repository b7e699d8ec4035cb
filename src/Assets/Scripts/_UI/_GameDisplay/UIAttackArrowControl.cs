/*
 * Keeps a spinning marker over the centre of a target collider's bounds and destroys itself once
 * the target is gone. It spins at 200 degrees per second of the base class's deltaTime, and the
 * angle restarts from zero each time it is enabled.
 */
using UnityEngine;

public class UIAttackArrowControl : TimeScaleIndependentComponent
{
  public Collider target;
  private RectTransform _myTransform;
  private float _countRotation;

  private void OnDestroy()
  {
    this.target = (Collider) null;
    this._myTransform = (RectTransform) null;
  }

  protected override void Awake()
  {
    base.Awake();
    this._myTransform = this.GetComponent<RectTransform>();
  }

  private void LateUpdate()
  {
    if ((Object) this.target == (Object) null)
    {
      Object.Destroy((Object) this.gameObject);
    }
    else
    {
      // The angle keeps growing; Quaternion.Euler turns any angle into the same orientation as its
      // value modulo 360.
      this._countRotation += this.deltaTime * 200f;
      Vector3 euler = new Vector3(0.0f, 0.0f, this._countRotation);
      this._myTransform.localRotation = Quaternion.Euler(euler);
      this.UpdatePosition();
    }
  }

  public void UpdatePosition()
  {
    this._myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(this.target.bounds.center, 0.0f);
  }

  private void OnEnable() => this._countRotation = 0.0f;
}
