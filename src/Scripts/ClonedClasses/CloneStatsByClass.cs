/// <summary>
/// Clase que contiene una referencia a los datos del piloto para el cálculo de DPS, HP y ARMOR 
/// de cada una de las clases de titánes.
/// </summary>
using UnityEngine;
using SimpleJSON;

public class StatsByClass
{
    public uint speed;
    public float cadency;
    public float melee_cadency;
    public float distance;
    public float melee_distance;
    public string pilot;

    /// <summary>
    /// Fields are read once here, so later edits to the JSON are not reflected.
    /// </summary>
    public StatsByClass(JSONClass data)
    {
        speed = data["speed"].AsUInt;
        cadency = data["cadency"].AsFloat;
        melee_cadency = data["melee_cadency"].AsFloat;
        distance = data["distance"].AsFloat;
        melee_distance = data["melee_distance"].AsFloat;
        pilot = data["pilot"].Value;
    }

}
