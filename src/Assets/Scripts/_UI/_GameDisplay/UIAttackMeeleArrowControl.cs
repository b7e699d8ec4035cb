/*
 * Places an arrow over a grid tile on screen and turns its child "arrowRoot" to point along one of
 * eight directions. The direction is taken from the step between a dragged tile and a target tile.
 */
using UnityEngine;

public class UIAttackMeeleArrowControl : MonoBehaviour
{
  public int[] targetTile;
  private RectTransform _myArrowRootTransform;
  private RectTransform _myTransform;

  private void Awake()
  {
    this._myArrowRootTransform = this.transform.Find("arrowRoot").GetComponent<RectTransform>();
    this._myTransform = this.GetComponent<RectTransform>();
  }

  /// <summary>
  /// Tile index 0 becomes world x and index 1 becomes world z, at y 0; the tile must have at least
  /// two entries.
  /// </summary>
  private void LateUpdate() => this._myTransform.anchoredPosition = (Vector2) Tools.GetScreenPositionFromWorldPosition(new Vector3((float) this.targetTile[0], 0.0f, (float) this.targetTile[1]), 0.0f);

  /// <summary>
  /// The targetTile parameter hides the field of the same name; only the rotation changes, and the
  /// field that positions the arrow is left as is.
  /// </summary>
  public void setTheArrowToTheClossestDefenseWithHeighestDPS(int[] dragTile, int[] targetTile)
  {
    // Only the signs of the differences matter: drag (5,5) to target (3,5) gives (-2,0) and 0
    // degrees, while (7,8) gives (2,3) and 225 degrees. Equal tiles match no branch and leave the
    // rotation unchanged.
    int num1 = targetTile[0] - dragTile[0];
    int num2 = targetTile[1] - dragTile[1];
    if (num1 <= -1 && num2 <= -1)
      this._myArrowRootTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 45f);
    else if (num1 <= -1 && num2 == 0)
      this._myArrowRootTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
    else if (num1 <= -1 && num2 >= 1)
      this._myArrowRootTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, -45f);
    else if (num1 == 0 && num2 >= 1)
      this._myArrowRootTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, -90f);
    else if (num1 == 0 && num2 <= -1)
      this._myArrowRootTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90f);
    else if (num1 >= 1 && num2 <= -1)
      this._myArrowRootTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 135f);
    else if (num1 >= 1 && num2 == 0)
      this._myArrowRootTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180f);
    else if (num1 >= 1 && num2 >= 1)
      this._myArrowRootTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 225f);
  }
}
