/// <summary>
/// Accepts only collections for which the player owns a titan that has all its pieces or whose
/// collection is marked modified.
/// </summary>
public class MyTabFilter : IHangarTitansFilter
{
    private const string InnerTag = "MyTab";

    public string Tag => InnerTag;

    public bool IsValid(TitanCollectionData collectionData)
    {
        return PlayerManager.Instance.player.titans.TryGetValue(collectionData.id.ToString(), out var titan) &&
               (titan.HasAllPieces() || PlayerManager.Instance.player.modifiedCollections.Contains(collectionData.id));
    }
}
