/*
 * A serializable Resources path of a prefab, which CachingLoader loads by it.
 */
using System;

[Serializable]
public class GameObjectHolder
{
    public string path;
}
