/// <summary>
/// Accepts a titan collection when its modification and its category both match the given values,
/// with COUNT in either acting as a wildcard. Tag names the combination through InnerTagFormat.
/// </summary>
public class CategoryTitansFilter : IHangarTitansFilter
{
    private const string InnerTagFormat = "Category{0}Mod{1}Tab";

    private readonly TitanCategory _categoryToSelect;
    private readonly TitanPartModification _mod;

    private readonly string _innerTag;

    public CategoryTitansFilter(TitanCategory category, TitanPartModification mod)
    {
        _categoryToSelect = category;
        _mod = mod;
        _innerTag = string.Format(InnerTagFormat, category, mod);
    }

    public string Tag => _innerTag;

    public bool IsValid(TitanCollectionData collectionData)
    {
        return (collectionData.modification == _mod || _mod == TitanPartModification.COUNT) &&
               (collectionData.category == _categoryToSelect || _categoryToSelect == TitanCategory.COUNT);
    }
}
