using UnityEngine;

/// <summary>
/// Represents a sprite/texture that can be downloaded.
/// </summary>
public interface DownloadableImage
{
	/// <summary>
	/// Gets the sprite or texture from the shared instances manager as a sprite.
	/// </summary>
	/// <returns><c>true</c>, if sprite was found and it's not null, <c>false</c> otherwise.</returns>
	bool LoadFromResources();

	/// <summary>
	/// Tries to create sprite from shared instances manager.
	/// </summary>
	/// <returns><c>true</c>, if it was found and created, <c>false</c> otherwise.</returns>
	bool LoadFromSharedInstancesManager();

	/// <summary>
	/// Gets the name of the asset bundle.
	/// </summary>
	/// <returns>The asset bundle name.</returns>
	string GetAssetBundleName();

	/// <summary>
	/// Gets the resources path to the sprite/texture.
	/// </summary>
	/// <returns>The resources folder.</returns>
	string GetResourcesFolder();

	/// <summary>
	/// Gets the sprite from the shared instances manager.
	/// </summary>
	/// <returns>The shared instances manager.</returns>
	Sprite GetSharedInstancesManager();

	/// <summary>
	/// Gets the type of the image. Either of sprite or texture
	/// </summary>
	/// <returns>The image type.</returns>
	DownloadableImageType GetImageType();
}

/// <summary>
/// Defines the downloadable image type
/// </summary>
public enum DownloadableImageType {
	/// <summary>
	/// SPRITE is 0, so a default-valued type reads as SPRITE. GetImageType returns one of these two
	/// values to say whether an image is a sprite or a texture.
	/// </summary>
	SPRITE,
	TEXTURE
}
