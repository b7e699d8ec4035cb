/*
 * A serializable Resources path whose Texture property loads through the CachingLoader cache on
 * each read.
 */
using System;
using UnityEngine;

[Serializable]
public class TextureHolder
{
    public string path;

    public Texture2D Texture { get { return GenericSingleton<CachingLoader>.Instance.Load<Texture2D>(path); } }
}
