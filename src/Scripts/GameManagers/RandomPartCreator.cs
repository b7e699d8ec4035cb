/*
 * Makes titan parts, either by a random forge roll or from a boss's titan JSON. A roll takes the
 * level's table references, then draws a collection, a part type and a rarity, each from its own
 * chance table.
 */
using SimpleJSON;

public static class RandomPartCreator
{
    // a forge roll of the given chances level: collection, part and rarity drawn from forge.json's tables
    public static PlayerTitanPart GetRandomTitanPart(int level, bool minRandomStats, bool fromFuse)
    {
        GameDataManager gdm = GameDataManager.Instance;
        ObmelorDictionary<string, int> refs = gdm.chancesReferences[level];
        TitanCollectionData c = gdm.titanTypes[int.Parse(ObmelorRandomManager.GetRandomKey(gdm.collectionChances[refs["collections"]]))];
        TitanPartType type = Utils.GetBodyPartByString(ObmelorRandomManager.GetRandomKey(gdm.titanPartTypeChances[refs["part"]]));
        TitanSubCategory rarity = (TitanSubCategory)System.Enum.Parse(typeof(TitanSubCategory), ObmelorRandomManager.GetRandomKey(gdm.rarityChances[refs["rarity"]]), true);
        // The part's id joins the collection's attack type, category, modification and class with
        // the drawn part type.
        return new PlayerTitanPart(gdm.partInfo[TitanPart.DataToId(c.attackType, c.category, type, c.modification, c.titanClass)], rarity, string.Empty, false, minRandomStats, fromFuse);
    }

    public static PlayerTitanPart GetDefinedTitanPartBoss(JSONClass obj)
    {
        return PlayerTitanPart.CreateFromTitanJSON(obj);
    }
}
