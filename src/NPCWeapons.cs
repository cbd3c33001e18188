/// <summary>
/// How a unit attacks; BattleScene switches only the Archer to PROJECTILE.
/// </summary>
public enum NPCWeapons
{
    MELEE,
    PROJECTILE
}
