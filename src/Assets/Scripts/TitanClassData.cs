/*
 * Stores a TitanClass value on a GameObject.
 */
using UnityEngine;

public class TitanClassData : MonoBehaviour
{
    public TitanClass titanClass;
}
