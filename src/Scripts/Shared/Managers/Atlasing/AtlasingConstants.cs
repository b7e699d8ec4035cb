/*
 * Integer masks for texture atlas options; each is a distinct power of two, so they combine with
 * bitwise OR, and zero means none.
 */
using UnityEngine;

public static class AtlasingConstants
{
	public const int TextureOptionsNoneFlag				= 0;
	public const int TextureOptionsPaddingFlag 			= 1;
	public const int TextureOptionsHighLodOnlyFlag 		= 2;
	public const int TextureOptionsReadWriteEnabled		= 4;
	public const int TextureOptionsSkipPaddingFlag		= 8;
	public const int TexturePointSampling 				= 16;
	public const int TextureOptionsSkipVerticalPaddingFlag = 32;
}
