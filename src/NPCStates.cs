/// <summary>
/// A new unit starts Idle.
/// </summary>
public enum NPCStates
{
    Idle,
    Search,
    Chase,
    Attack,
    Dead
}
