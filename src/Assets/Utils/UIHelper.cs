/*
 * Extends Image with SetNativeSizeEx, which either applies Unity's native size or computes a
 * sizeDelta from the sprite's rect. The computed path is used for atlas sprites, recognised by a
 * texture name starting with "Atlas_", and for the proportional and LOD options.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public static class UIHelper
{
	public const float DefaultImageSize = 1024;
	private const string AtlasNameStart = "Atlas_";
	
	public static void SetNativeSizeEx(this Image image, EUIHelperImageSize options = EUIHelperImageSize.NativeSize, float width = 0, float height = 0, bool resetBefore = false)
	{
		// This runs first, so the atlas fit below uses the native sizeDelta rather than the
		// current one.
		if (resetBefore)
		{
			image.SetNativeSize();
		}
		Sprite sp = image.sprite;
		Sprite nativeSprite = sp;
		bool isAtlas = sp != null && nativeSprite.texture != null && ((nativeSprite.texture).name.StartsWith(AtlasNameStart));
		// Option values below NativeSize, or any atlas sprite, take the computed path; everything
		// else falls back to SetNativeSize.
		if (options < EUIHelperImageSize.NativeSize || isAtlas)
		{
			Sprite sprite = image.sprite;
			if (sprite != null)
			{
				Rect rect = sprite.rect;
				if (options == EUIHelperImageSize.AdjustAccordingToLod || isAtlas)
				{
					float coeff = AtlasConfig.GetLodImageMultiplier();
					width = rect.width*coeff;
					height = rect.height*coeff;
					var rectSize = image.GetComponent<RectTransform>().sizeDelta;
					// sets biggest side size.
					if (rectSize.x > rectSize.y)
					{
						coeff = rectSize.x / width;
						width = rectSize.x;
						height *= coeff;
					}
					else
					{
						coeff = rectSize.y / height;
						height = rectSize.y;
						width *= coeff;
					}
				}
				else if (options == EUIHelperImageSize.HeightProportional)
				{
					// Keeps the given height and scales the width to match: height 50 with a
					// 200x100 rect gives width 100.
					float coeff = height / rect.height;
					width = coeff * rect.width;
				}
				else if (options == EUIHelperImageSize.WidthProportional)
				{
					float coeff = width / rect.width;
					height = coeff * rect.height;
				}

				// Other options below NativeSize arrive here with width and height unchanged, so
				// the caller's values are applied directly.
				image.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
			}
			else
			{
				image.SetNativeSize();
			}
		}
		else
		{
			image.SetNativeSize();
		}
		
	}

}
