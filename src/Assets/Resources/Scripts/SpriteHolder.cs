/*
 * Serializable sprite name and resource path, loaded either through the caching loader or straight
 * from Resources.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteHolder
{
    public string name;
    public string path;

    public Sprite Sprite { get { return GenericSingleton<CachingLoader>.Instance.Load<Sprite>(path); } }
    public Sprite SpriteDirect { get { return Resources.Load<Sprite>(path); } }
}
