/*
 * Holds an alliance flag as five indices into the shared flag tables: base colour, pattern,
 * symbol, pattern colour and symbol colour. It converts the flag to and from an
 * underscore-separated string.
 */
using UnityEngine;
using SimpleJSON;

public class FlagAlliance
{
    public int color;
    public int backPatern;
    public int backPaternColor;
    public int frontSymbol;
    public int frontSymbolColor;

    public FlagAlliance()
    {
    }

    public FlagAlliance(string s)
    {
        // Needs at least six parts, and parts[0] is ignored. The order in the string (colour,
        // pattern, symbol, pattern colour, symbol colour) differs from the field order. For
        // example, "1_12_4_7_3_8" gives color 12, backPatern 4, frontSymbol 7, backPaternColor 3
        // and frontSymbolColor 8.
        string[] parts = s.Split('_');
        color = int.Parse(parts[1]);
        backPatern = int.Parse(parts[2]);
        frontSymbol = int.Parse(parts[3]);
        backPaternColor = int.Parse(parts[4]);
        frontSymbolColor = int.Parse(parts[5]);
    }

    /// <summary>
    /// Compares all five indices one by one, so fa must not be null.
    /// </summary>
    public bool IsSame(FlagAlliance fa)
    {
        if (color != fa.color)
        {
            return false;
        }
        if (backPatern != fa.backPatern)
        {
            return false;
        }
        if (backPaternColor != fa.backPaternColor)
        {
            return false;
        }
        if (frontSymbol != fa.frontSymbol)
        {
            return false;
        }
        if (frontSymbolColor != fa.frontSymbolColor)
        {
            return false;
        }

        return true;
    }

    public void Randomize()
    {
        // The integer Random.Range excludes its maximum, so each index falls within its table's
        // length.
        color = UnityEngine.Random.Range(0, SharedImagesManagerEx.Instance.flagColors.Length);
        backPatern = UnityEngine.Random.Range(0, SharedImagesManagerEx.Instance.flagBackgroundSymbols.Length);
        frontSymbol = UnityEngine.Random.Range(0, SharedImagesManagerEx.Instance.flagSymbols.Length);
        backPaternColor = UnityEngine.Random.Range(0, SharedImagesManagerEx.Instance.flagColors.Length);
        frontSymbolColor = UnityEngine.Random.Range(0, SharedImagesManagerEx.Instance.flagColors.Length);
    }

    public override string ToString()
    {
        // Writes a leading 1 followed by the same order the string constructor reads, so ToString
        // output parses back to an equal flag.
        string s = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", 1, color, backPatern, frontSymbol, backPaternColor, frontSymbolColor);
        return s;
    }

    /// <summary>
    /// Returns a separate instance, so changing the copy leaves this flag untouched.
    /// </summary>
    public FlagAlliance Clone()
    {
        FlagAlliance fa = new FlagAlliance();
        fa.color = color;
        fa.backPatern = backPatern;
        fa.backPaternColor = backPaternColor;
        fa.frontSymbol = frontSymbol;
        fa.frontSymbolColor = frontSymbolColor;
        return fa;
    }
}
