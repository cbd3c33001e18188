/// <summary>
/// The unit kinds a team material is picked by.
/// </summary>
public enum NPCTypes
{
    Warrior,
    Archer
}
