/*
 * Component that only carries a TitanPartModification value on its GameObject.
 */
using UnityEngine;

public class TitanModData : MonoBehaviour
{
    public TitanPartModification titanMod;
}
