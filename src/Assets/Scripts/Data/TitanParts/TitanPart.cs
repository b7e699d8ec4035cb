/*
 * Describes one titan part by class, category, modification, part type and attack type. It is
 * built either by parsing an underscore-separated key together with a class string, or from
 * explicit enum values. The same five values are then turned into text keys: a lowercase id shared
 * by Id, PartToId and DataToId, a localisation key in name_tid, and an uppercase bonus name.
 * String matches are exact and case-sensitive, and a segment that matches nothing leaves its field
 * at the enum's default value.
 */
using UnityEngine;
using SimpleJSON;

public class TitanPart
{
    /// <summary>
    /// Keeps the raw key passed to the parsing constructor; the other constructor leaves it null.
    /// </summary>
    public string refname;
    public AttackType attackType;
    public TitanCategory titanCategory;
    public TitanPartType partType;
    public TitanPartModification partModification;
    public TitanClass titanClass;

    /// <summary>
    /// Keys have either four segments (part_attack_category_modification, e.g. "arm_melee_pro_x"
    /// gives ARM, MELEE, PRO, X) or three (part_category_modification, e.g. "legs_basic_y", which
    /// sets attackType to NONE). Any other count is read as three segments, and fewer than three
    /// throws IndexOutOfRangeException.
    /// </summary>
    public TitanPart(string strClass, string key)
    {
        string arg = key;
        this.refname = key;
        string[] array = arg.Split(new char[]
        {
            '_'
        });
        string text = string.Empty;
        string text2 = string.Empty;
        string text3 = string.Empty;
        string text4 = string.Empty;
        if (array.Length == 4)
        {
            text = array[0];
            text2 = array[2];
            text3 = array[3];
            text4 = array[1];
        }
        else
        {
            text = array[0];
            text2 = array[1];
            text3 = array[2];
            text4 = string.Empty;
        }

        // Both "ranged" and "range" are accepted; an unknown class string leaves titanClass at its
        // default.
        if (strClass == "ranged" || strClass == "range")
        {
            this.titanClass = TitanClass.RANGED;
        }
        else if (strClass == "tank")
        {
            this.titanClass = TitanClass.TANK;
        }
        else if (strClass == "support")
        {
            this.titanClass = TitanClass.SUPPORT;
        }
        else if (strClass == "healer")
        {
            this.titanClass = TitanClass.HEALER;
        }

        if (text2 == "basic")
        {
            this.titanCategory = TitanCategory.BASIC;
        }
        else if (text2 == "pro")
        {
            this.titanCategory = TitanCategory.PRO;
        }
        else if (text2 == "elite")
        {
            this.titanCategory = TitanCategory.ELITE;
        }

        if (text3 == "x")
        {
            this.partModification = TitanPartModification.X;
        }
        else if (text3 == "y")
        {
            this.partModification = TitanPartModification.Y;
        }
        else if (text3 == "z")
        {
            this.partModification = TitanPartModification.Z;
        }

        if (text4 == string.Empty)
        {
            this.attackType = AttackType.NONE;
        }
        else if (text4 == "ranged" || text4 == "range")
        {
            this.attackType = AttackType.RANGED;
        }
        else if (text4 == "melee")
        {
            this.attackType = AttackType.MELEE;
        }

        if (text == "legs")
        {
            this.partType = TitanPartType.LEGS;
        }
        else if (text == "arm")
        {
            this.partType = TitanPartType.ARM;
        }
        else if (text == "body")
        {
            this.partType = TitanPartType.BODY;
        }
    }

    public TitanPart(AttackType aAttackType, TitanCategory aCategory, TitanPartType aPartType, TitanPartModification aPartModification, TitanClass aTitanClass)
    {
        attackType = aAttackType;
        titanCategory = aCategory;
        partType = aPartType;
        partModification = aPartModification;
        titanClass = aTitanClass;
    }

    /// <summary>
    /// Builds a localisation key from the lowercase class, category and modification, e.g. TANK,
    /// PRO, X gives "tid_collections_tank_pro_x"; part and attack type are not part of it.
    /// </summary>
    public string name_tid { get { return string.Format("tid_collections_{0}_{1}_{2}", titanClass.ToString().ToLower(), titanCategory.ToString().ToLower(), partModification.ToString().ToLower()); } }

    public void SetBaseStats(int aTime, uint aArmorMin, uint aArmorMax, uint aDamageMin, uint aDamageMax)
    {

    }

    /// <summary>
    /// Indexes Constants.colors by the integer value of the part's rarity, so the array needs an
    /// entry for every rarity value.
    /// </summary>
    public static Color GetColorForThisPiece(PlayerTitanPart ptp)
    {
        return Constants.colors[(int)ptp.rarity];
    }

    public string parteInfoName
    {
        get
        {
            string arg2 = (partType == TitanPartType.ARM) ?
                string.Format("{0}_{1}", attackType.ToString(), partType.ToString()) :
                partType.ToString();

            string text = string.Format("{0}_{1}_{2}_{3}", new object[]
                    {
                        titanClass.ToString(),
                        titanCategory.ToString(),
                        partModification.ToString(),
                        partType
                    }
                ).ToLower();

            return text;
        }
    }

    public string Id()
    {
        return PartToId(this).ToLower();
    }

    /// <summary>
    /// Arms get the attack type in front of the part type, so melee and ranged arms get different
    /// ids: TANK, PRO, X, MELEE, ARM gives "tank_pro_x_melee_arm", while a body with the same
    /// values gives "tank_pro_x_body". The segment order differs from the key the parsing
    /// constructor reads.
    /// </summary>
    public static string PartToId(TitanPart p)
    {
        string arg2 = (p.partType == TitanPartType.ARM) ?
                string.Format("{0}_{1}", p.attackType.ToString(), p.partType.ToString()) :
                p.partType.ToString();

        string text = string.Format("{0}_{1}_{2}_{3}", new object[]
                {
                    p.titanClass.ToString(),
                    p.titanCategory.ToString(),
                    p.partModification.ToString(),
                    arg2
                }
            ).ToLower();

        return text;
    }

    /// <summary>
    /// Produces the same id as PartToId from loose values, so callers can get an id without
    /// building a part.
    /// </summary>
    public static string DataToId(AttackType aAttackType, TitanCategory tc, TitanPartType aPartType, TitanPartModification aPartModification, TitanClass aTitanClass)
    {
        string arg2 = (aPartType == TitanPartType.ARM) ?
                string.Format("{0}_{1}", aAttackType.ToString(), aPartType.ToString()) :
                aPartType.ToString();

        string text = string.Format("{0}_{1}_{2}_{3}", new object[]
                {
                    aTitanClass.ToString(),
                    tc.ToString(),
                    aPartModification.ToString(),
                    arg2
                }
            ).ToLower();

        return text;
    }

    /// <summary>
    /// Orders part type, category and modification and keeps the enum names' case, e.g. ARM, PRO, X
    /// gives "ARM_PRO_X".
    /// </summary>
    public string ToBonusName()
    {
        string text = string.Format("{0}_{1}_{2}",
            partType.ToString(),
            titanCategory.ToString(),
            partModification.ToString());

        return text;
    }

    public static bool PartIsMaximumSubCategory(PlayerTitanPart ptp)
    {
        return false;
    }
}
