// Stand-in for UnityEngine.UI's Graphic, Text and Image: they hold what scripts set; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		CanvasRenderer renderer;
		public virtual Color color { get; set; } = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform => transform as RectTransform;
		public CanvasRenderer canvasRenderer { get { if (renderer == null) renderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); return renderer; } }
		// No frames are drawn, so a fade lands on its final value at once.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public TextAnchor alignment;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		float fill = 1;
		public Sprite sprite;
		public Type type;
		public FillMethod fillMethod;
		public bool preserveAspect;
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
		public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
	}
}
