/// <summary>
/// The two sides; BattleScene puts the defenders and the castle on TeamB.
/// </summary>
public enum NPCTeams
{
    TeamA,
    TeamB
}
