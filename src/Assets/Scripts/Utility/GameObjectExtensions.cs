/*
 * Wraps SetActive so it is called only when activeSelf differs from the requested value, and
 * reports whether anything changed.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static bool SafeSetActive( this GameObject go, bool value = true )
    {
        if(go.activeSelf != value)
        {
            go.SetActive(value);
            return true;
        }
        return false;
    }
}
