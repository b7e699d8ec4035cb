/// <summary>
/// Kinds of cost: TITANIUM (0), URANIUM (1) and CREDITS (2).
/// </summary>
public enum CostType
{
    TITANIUM = 0,
    URANIUM,
    CREDITS
}
