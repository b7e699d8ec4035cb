using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Utils script to match the corresponding graphic alpha with another
/// </summary>
public class DoubleImageToggle : MonoBehaviour
{
	public Graphic graphic;
	public Graphic secondGraphic;
	
	void Update ()
	{
		if (graphic != null && secondGraphic != null) {
			// Copied every frame, so fades on graphic also drive secondGraphic.
			secondGraphic.canvasRenderer.SetAlpha(graphic.canvasRenderer.GetAlpha());
		}
	}
}
