/// <summary>
/// Skills params 
/// Parámetros concretos de cada skill modificables a partir del nivel
/// </summary>

using UnityEngine;
using SimpleJSON;

/// <summary>
/// SKILL PARAMS
/// </summary>
public class SkillsParams {
    /// <summary>
    /// Skill JSON kept whole; range, cooldown, duration and effect are read from it on each call.
    /// </summary>
    JSONClass objData;

    public int type;
    public int type_effect;
    public string affects;
    public static class TYPE_EFFECT { public const int SYNERGY_EFFECT = 4; }
    

    public SkillsParams(JSONClass data)
    {
        this.objData = data;

        this.type = this.objData["type"].AsInt;
        this.type_effect = this.objData["type_effect"].AsInt;
        this.affects = this.objData["affects"].Value;
    }

    public float GetRange(int level)
    {
        // Range, cooldown and duration pass last as 0 without forEffect, so they grow linearly
        // from min to max.
        return GetValue(level, this.objData["range_min"].AsFloat, this.objData["range_max"].AsFloat, 0f);
    }

    public float GetCoolDown(int level)
    {
        return GetValue(level, this.objData["cooldown_min"].AsFloat, this.objData["cooldown_max"].AsFloat, 0f);
    }

    public float GetDuration(int level)
    {
        return GetValue(level, this.objData["duration_min"].AsFloat, this.objData["duration_max"].AsFloat, 0f);
    }

    public float GetEffect(int level)
    {
        return GetValue(level, this.objData["effect_min"].AsFloat, this.objData["effect_max"].AsFloat, this.objData["effect_last"].AsFloat, true);
    }

    /// <summary>
    /// Devuelve coste en t y u (teuros y ubics) para mejorar la skill 
    /// en level: [0] = taures
    /// [1] = ubics
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public int[] GetCost(int level)
    {
        // Cost bounds come from academyConsts, not from the skill's own data, so every skill
        // shares one cost curve; each value is rounded to the nearest integer.
        return new int[]{
            Mathf.RoundToInt( GetValue(level, GameDataManager.Instance.academyConsts["t_min"].AsFloat, GameDataManager.Instance.academyConsts["t_max"].AsFloat, GameDataManager.Instance.academyConsts["t_last"].AsFloat, true)),
            Mathf.RoundToInt ( GetValue(level, GameDataManager.Instance.academyConsts["u_min"].AsFloat, GameDataManager.Instance.academyConsts["u_max"].AsFloat, GameDataManager.Instance.academyConsts["u_last"].AsFloat, true) )
        };
    }


    /// <summary>
    /// Returns min below level 2 or when min equals max. Otherwise it grows linearly from min at
    /// level 1 to max at pilotLevelMax, and forEffect adds a quadratic term that lifts the top
    /// level to last. For example, min 10, max 20, last 30, levelMax 11 and level 6 give 10 + 1 × 5
    /// = 15, plus 10 / 100 × 25 = 2.5, for 17.5.
    /// </summary>
    public float GetValue(int level, float min, float max, float last, bool forEffect = false)
    {
        if (level < 2)
        {
            return min;
        }
        if (min == max)
        {
            return min;
        }
        int levelMax = GameDataManager.Instance.pilotXPValues.pilotLevelMax;
        float val = min + ((max - min)/(levelMax - 1) )*(level - 1);

        if (forEffect)
        {
            return val + ((last - max) / Mathf.Pow(levelMax - 1, 2f)) * Mathf.Pow((level - 1), 2f);
        }
        else
        {
            return val;
        }
    }
}
