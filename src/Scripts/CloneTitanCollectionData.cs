/*
 * Describes one titan collection entry. Stars is fixed in the constructor from category and
 * modification, and the display name is looked up from localization on every read.
 */
using UnityEngine;

public class TitanCollectionData
{
    public int id;
    public string pilotName;
    public TitanClass titanClass;
    public TitanCategory category;
    public AttackType attackType;
    public TitanPartModification modification;
    public int Stars { get; private set; }
    public bool active;

    public string name
    {
        get
        {
            return LocalizationManager.Instance.GetText("tid_collections_name_" + id);
        }
    }

    public TitanCollectionData(int aId, string pName, TitanClass tc, TitanCategory tCat, AttackType tAttack, TitanPartModification tMod, bool aActive)
    {
        id = aId;
        pilotName = pName;
        titanClass = tc;
        category = tCat;
        attackType = tAttack;
        modification = tMod;
        active = aActive;

        // Stars has a private setter and is set only here, so changing category or modification
        // afterwards leaves it unchanged.
        this.Stars = Utils.GetStarsByCategoryAndModification(category, modification);
    }
}
