/*
 * Checks the battle scene's setup: the two grids of cells, the team counters, what a unit gets
 * when it is placed, and how presses and the spawner decide where Team A units may go. Each test
 * opens the scene with SceneTest.Open, and Place returns the last unit in Team A's list. Where a
 * press is judged by the team lists, Engine.Frame runs after it before the count is read.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static BattleScene;

public class PlacementTests : SceneTest
{
    [Fact]
    public void BattlefieldHasTwoCheckerboardGridsAndTeamCounters()
    {
        Open();

        // Each team's grid must alternate its own two materials.
        AssertCheckerboard(Manager.TeamA, Manager.TeamAM1, Manager.TeamAM2);
        AssertCheckerboard(Manager.TeamB, Manager.TeamBM1, Manager.TeamBM2);
        // Before any placement, Team A shows 0 units and Team B shows its 3.
        Assert.Equal("0", Manager.TeamAQuantity.text);
        Assert.Equal("3", Manager.TeamBQuantity.text);
    }

    private static void AssertCheckerboard(Transform team, Material m1, Material m2)
    {
        // The cells are the direct children of the team's transform.
        Transform[] cells = team.Cast<Transform>().ToArray();

        Assert.Equal(Rows * Columns, cells.Length);
        Assert.All(cells, cell =>
        {
            Assert.Equal(team.tag, cell.tag);
            // Row plus column is recovered from the local x and z in cell steps. For example, with
            // CellOffset 3 a cell at x 3, z 6 gives 3, which is odd, so it takes m1; its neighbour
            // at x 3, z 3 gives 2 and takes m2.
            int rowPlusColumn = (int)((cell.localPosition.x + cell.localPosition.z) / Manager.CellOffset);
            Assert.Same(rowPlusColumn % 2 == 1 ? m1 : m2, cell.GetComponent<MeshRenderer>().material);
        });
    }

    [Fact]
    public void UnitStartUpSetsLayerWeaponMoverRegistrationAndTeamColour()
    {
        Open();

        NPCBehaviour archer = Place(Archer, ArcherID, 3f, 3f);
        NPCBehaviour defender = Manager.TeamB_NPC[0].AI;

        Assert.Equal(ArcherID, archer.MetaID);
        // Team A units must be on layer 10 and Team B units on layer 11, and each weapon must aim
        // at the other team's name.
        Assert.Equal(new[] { 10, 11 }, new[] { archer.gameObject.layer, defender.gameObject.layer });
        Assert.Equal("TeamB", archer.GetComponent<NPCWeapon>().TargetMask);
        Assert.Equal("TeamA", defender.GetComponent<NPCWeapon>().TargetMask);
        // Placed units must not move before the battle starts.
        Assert.False(archer.GetComponent<AIPath>().canMove);
        Assert.Equal("1", Manager.TeamAQuantity.text);
        // Each material is named by its team and its unit kind.
        Assert.Equal("TeamA Archer", archer.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
        Assert.Equal("TeamB Warrior", defender.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
    }

    [Fact]
    public void PressesPlaceOnTeamACellsOnlyAndRemovePlacedUnits()
    {
        Open();

        Place(Warrior, WarriorID, 0f, 0f);
        Place(Warrior, WarriorID, 3f, 0f);
        Assert.Equal(2, Manager.TeamACount);
        Assert.All(Manager.TeamA_NPC, unit => Assert.Equal(WarriorID, unit.AI.MetaID));

        // Pressing a Team B cell must add no unit, and one frame is run before Team A's list is
        // counted.
        Press(Cell(Manager.TeamB, 6f, 9f));
        Engine.Frame();
        Assert.Equal(2, Manager.TeamA_NPC.Count);

        // Pressing a placed unit must remove it.
        Press(Manager.TeamA_NPC[0].AITransform);
        Assert.Equal(1, Manager.TeamACount);
    }

    [Fact]
    public void SpawnerPlacesOnlyWhileEnabledAndBeforeTheBattleStarts()
    {
        Open();

        // With the spawner off, placing must add nothing.
        Manager.DisableSpawner();
        BattleScene.Place(Warrior, WarriorID, 0f, 0f);
        Assert.Equal(0, Manager.TeamACount);

        Manager.EnableSpawner();
        BattleScene.Place(Warrior, WarriorID, 0f, 0f);
        Assert.Equal(1, Manager.TeamACount);

        // Once the battle has started, pressing a free Team A cell must add no unit, even with the
        // spawner on.
        Manager.StartBattleNow();
        Press(Cell(Manager.TeamA, 3f, 0f));
        Engine.Frame();
        Assert.Equal(1, Manager.TeamA_NPC.Count);
    }
}
