/*
 * Plays short battles in the battle scene and checks how units pick targets, strike, die and end a
 * battle. Each test opens the scene with SceneTest.Open, adds Team A units with Place and starts
 * them with Manager.AwakeNPCs. It then advances the engine with RunUntil or Engine.Run, so a time
 * limit that runs out gives a false result rather than a hang. Units are read back through the
 * manager's team lists, whose entries expose each unit's AI.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static BattleScene;

public class BattleTests : SceneTest
{
    [Fact]
    public void UnitsSearchStrikeBackChaseAndHit()
    {
        Open();
        // Team B starts with three units (PlacementTests reads its counter as 3), and removing the
        // third leaves two against the two Team A warriors placed next. The units array then holds
        // Team A first and Team B from index 2, which the Skip(2) below relies on.
        Manager.TeamB_NPC[2].AI.RemoveNPC();
        Place(Warrior, WarriorID, 0f, 9f);
        Place(Warrior, WarriorID, 6f, 0f);
        NPCBehaviour[] units = Manager.TeamA_NPC.Concat(Manager.TeamB_NPC).Select(unit => unit.AI).ToArray();
        // Start positions are kept so the last check can require every unit to have moved.
        Vector3[] starts = units.Select(unit => unit.transform.position).ToArray();
        Manager.AwakeNPCs();

        // Every unit must have a target within 3 seconds of game time, and RunUntil returns false
        // if that time runs out first.
        Assert.True(RunUntil(() => units.All(unit => unit.TargetAI_B), 3f));
        Assert.All(units, unit =>
        {
            Assert.NotEqual(unit.Team, unit.TargetAI_B.Team);
            // Targeting is two-way: each unit's target must list that unit among its attackers.
            Assert.Contains(unit.TargetAI_B.NPCAttackers, attacker => attacker.AI == unit);
        });
        // Team B searches after Team A has chosen: each strikes back at one of its attackers, the nearest enemy or not.
        Assert.All(units.Skip(2), unit => Assert.Contains(unit.NPCAttackers, attacker => attacker.AI == unit.TargetAI_B));

        // Ten seconds are allowed for the first blow to land on any unit.
        Assert.True(RunUntil(() => units.Any(unit => unit.Health < 100f), 10f));
        Assert.All(units, unit => Assert.NotEqual(starts[System.Array.IndexOf(units, unit)], unit.transform.position));
    }

    [Fact]
    public void StrikersKeepTheirTargetAfterEachBlow()
    {
        Open();
        // Only Team B's first unit stays, so it faces the two Team A warriors alone.
        Manager.TeamB_NPC.Skip(1).ToList().ForEach(defender => defender.AI.RemoveNPC());
        NPCBehaviour[] units = { Place(Warrior, WarriorID, 0f, 9f), Place(Warrior, WarriorID, 6f, 9f), Manager.TeamB_NPC[0].AI };
        // With damage set to 1, each blow is small enough for the fight to outlast the 10 seconds
        // watched below. The last check asks for the defender, which has two attackers, to be
        // below 99, so it must take more than one blow.
        foreach (NPCBehaviour unit in units) unit.Damage = 1f;
        Manager.AwakeNPCs();

        // Both Team A units attack the defender, which strikes back at the first of them; the second has no attacker.
        Assert.True(RunUntil(() => units.All(unit => unit.GetComponent<NPCStateManager>().State == NPCStates.Attack), 10f));
        Assert.Equal(units[0], units[2].TargetAI_B);
        // RunUntil must return false here: for 10 more seconds no unit may leave the Attack state.
        Assert.False(RunUntil(() => units.Any(unit => unit.GetComponent<NPCStateManager>().State != NPCStates.Attack), 10f));
        Assert.True(units[0].Health < 100f && units[2].Health < 99f);
    }

    [Fact]
    public void SearchPassesOverTargetsWithAsManyAttackersAsTheSearchersTeamHas()
    {
        Open();
        NPCBehaviour searcher = Place(Warrior, WarriorID, 0f, 9f);
        // The second warrior raises Team A to two units, which is the count the search compares
        // against.
        Place(Warrior, WarriorID, 3f, 0f);
        NPCBehaviour nearest = Manager.TeamB_NPC[0].AI;
        // With no attackers assigned yet, the search returns Team B's first unit as the nearest.
        Assert.Same(nearest.transform, Manager.FindNearestNPC(NPCTeams.TeamA, searcher.transform, searcher, false));

        // Two attackers now match Team A's two units, so the next search passes over this unit and
        // yields Team B's second unit instead.
        nearest.AssignAttacker(searcher.transform, searcher);
        nearest.AssignAttacker(searcher.transform, searcher);
        Assert.Same(Manager.TeamB_NPC[1].AITransform, Manager.FindNearestNPC(NPCTeams.TeamA, searcher.transform, searcher, false));
    }

    [Fact]
    public void KilledUnitDiesLeavesItsListsAndItsTeamsLastGetsTheActionCamera()
    {
        Open();
        NPCBehaviour unit = Place(Warrior, WarriorID, 3f, 9f);
        Manager.AwakeNPCs();
        Assert.True(RunUntil(() => unit.TargetAI_B, 3f));
        NPCBehaviour target = unit.TargetAI_B;

        // The two amounts, 30 then 100, exceed the starting health of 100 that other tests read,
        // so the expected triggers are Damage for the first call and Death for the second.
        unit.ReceiveDamage(30f);
        unit.ReceiveDamage(100f);
        // A fifth of a second lets the death be carried through before the lists, components and
        // camera are checked.
        Engine.Run(0.2f);

        List<string> triggers = unit.GetComponentInChildren<Animator>().triggers;
        Assert.Equal(new[] { "Damage", "Death" }, triggers.Skip(triggers.Count - 2));
        // The placed warrior was Team A's only unit, so its list is empty and it is the team's
        // last unit, the one the action camera must show.
        Assert.Empty(Manager.TeamA_NPC);
        Assert.DoesNotContain(target.NPCAttackers, attacker => attacker.AI == unit);
        Assert.True(unit.GetComponent<NPCStateManager>() == null);
        Assert.True(Manager.ActionCamera.activeSelf);
        Transform lens = Manager.ActionCamera.GetComponentInChildren<ActionCamera>().transform;
        // A dot product above 0.999 means the lens points at the dead unit within about 2.6
        // degrees, since the arc cosine of 0.999 is about 0.045 radians.
        Assert.True(Vector3.Dot(lens.forward, (unit.transform.position - lens.position).normalized) > 0.999f);
    }

    [Fact]
    public void AttackersGoForTheCastleOnTheSecondSearchWhenNoEnemiesAreLeft()
    {
        Open();
        // Every Team B unit is removed, so the warrior has no enemy unit to find.
        Manager.TeamB_NPC.ToList().ForEach(defender => defender.AI.RemoveNPC());
        NPCBehaviour unit = Place(Warrior, WarriorID, 3f, 9f);
        GameObject castle = GameObject.FindGameObjectWithTag("Castle");
        Vector3 castlePosition = castle.transform.position;
        Manager.AwakeNPCs();

        // For the first 2.5 seconds the warrior must have no target at all, and within the next 2
        // seconds it must take the castle, on what the test name calls its second search.
        Assert.False(RunUntil(() => unit.TargetAI_T, 2.5f));
        Assert.True(RunUntil(() => unit.TargetAI_T == castle.transform, 2f));
        // Up to 30 seconds are allowed for the castle to be destroyed, and the ruins clone must
        // then stand exactly where the castle stood, since Vector3 equality here is exact.
        Assert.True(RunUntil(() => castle == null, 30f));
        Assert.Equal(castlePosition, GameObject.Find("Castle Ruins(Clone)").transform.position);
    }

    [Fact]
    public void CampaignWinPaysTheSurvivorsAndLoadsTheNextBattle()
    {
        Open();
        // Coins and XP start from known values so the payouts can be checked as differences.
        SaveData.Instance.Coins = 100;
        PlayerPrefs.SetInt("XP", 40);
        Place(Warrior, WarriorID, 0f, 9f);
        Place(Warrior, WarriorID, 6f, 9f);
        Place(Archer, ArcherID, 3f, 3f);
        NPCManager manager = Manager;
        // The battle starts at once, and the spawner is turned off before the units are awakened.
        manager.StartBattleNow();
        manager.DisableSpawner();
        manager.AwakeNPCs();

        // StatusText.text is null until the battle ends, so up to 60 seconds are allowed for the
        // castle to fall.
        Assert.True(RunUntil(() => manager.StatusText.text != null, 60f));
        Assert.Equal("CASTLE DESTROYED !", manager.StatusText.text);
        // Survivors are read now, before the 2.1 seconds after which the next scene is loaded,
        // because each must have been paid its Price and XP.
        NPCBehaviour[] survivors = manager.TeamA_NPC.Select(unit => unit.AI).ToArray();
        Engine.Run(2.1f);

        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(100 + survivors.Sum(unit => unit.Price), SaveData.Instance.Coins);
        Assert.Equal(40 + survivors.Sum(unit => unit.XP), PlayerPrefs.GetInt("XP"));
    }

    [Theory]
    [InlineData(false, false, NPCTeams.TeamA, "BATTLE LOST !", 0)]
    [InlineData(true, false, NPCTeams.TeamA, "TEAM A | LOST", 1)]
    [InlineData(true, true, NPCTeams.TeamB, "TEAM A | VICTORY", 1)]
    public void BattleEndShowsItsStatusAndLoadsItsScene(bool sandbox, bool castleDestroyed, NPCTeams team, string status, int scene)
    {
        // Scene 1 is opened. The cases expect a campaign loss to load scene 0, and a sandbox
        // ending, lost or won, to load scene 1 again.
        Open(1);
        NPCManager manager = Manager;
        GameManager.Instance.Sandbox = sandbox;

        manager.CheckBattle(castleDestroyed, team);
        Assert.Equal(status, manager.StatusText.text);
        Engine.Run(2.1f);

        // After 2.1 seconds the manager must have gone with the old scene.
        Assert.True(manager == null);
        Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
    }
}
