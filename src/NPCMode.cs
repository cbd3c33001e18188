/// <summary>
/// A team's role: BattleScene makes Team A attack and Team B defend.
/// </summary>
public enum NPCMode
{
    Attackers,
    Defenders
}
