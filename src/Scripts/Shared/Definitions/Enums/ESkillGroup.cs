/// <summary>
/// Determines the type of skill.
/// </summary>
public enum ESkillGroup
{
    /// <summary>
    /// None is zero, so an unset group means no category.
    /// </summary>
    None = 0,
    Offence, //damage to enemies
    Defense, //defense related
    DamageBoost,   //boost of damage
    MovementBoost, //boost of movement
    Support,       //i.e protect from golden pool
}
