/*
 * Checks the archer's bullets: a plain bullet hurts only the enemy it reaches and goes back to the
 * Projectiles pool for reuse, an explosive one hurts each enemy near its blast, and an archer left
 * to fight kills by shooting. Setup opens the scene, sets the explosive flag on the bullet prefab
 * the archer's weapon holds, places the archer and moves Team B's units to fixed world positions.
 * Shoot aims the archer by hand, fires, and runs one second so the bullet can land.
 */
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;
using static BattleScene;

public class ProjectileTests : SceneTest
{
    private NPCBehaviour archer;
    private NPCBehaviour[] defenders;

    /// <summary>An archer at (3, 3) of Team A's grid, facing Team B's units set at the given places.</summary>
    private void Setup(bool explosive, params Vector3[] defenderPositions)
    {
        Open();
        // The flag is set on the prefab before the archer is placed, and every test sets it, so a
        // value left by an earlier test has no effect.
        Archer.GetComponent<NPCWeapon>().BulletPrefab.GetComponent<ProjectileBullet>().isExplosive = explosive;
        archer = Place(Archer, ArcherID, 3f, 3f);
        defenders = Manager.TeamB_NPC.Select(unit => unit.AI).ToArray();
        // defenderPositions needs one entry for each Team B unit, which is three in these tests.
        for (int i = 0; i < defenders.Length; i++) defenders[i].transform.position = defenderPositions[i];
    }

    /// <summary>Shoots as the archer's Attack does, then lets the bullet fly.</summary>
    private void Shoot(NPCBehaviour target)
    {
        archer.TargetAI_T = target.transform;
        // The distance is stored squared, as sqrMagnitude gives it.
        archer.distanceToTarget = (target.transform.position - archer.transform.position).sqrMagnitude;
        archer.GetComponent<NPCWeapon>().FireWeapon();
        Engine.Run(1f);
    }

    [Fact]
    public void PlainBulletHitsTheEnemyPassesItsOwnTeamAndIsReused()
    {
        // The target is the defender at (3, 0, 15). The ally is placed in the archer's column on
        // Team A's grid and must come out of the shot unhurt.
        Setup(false, new Vector3(3f, 0f, 15f), new Vector3(12f, 0f, 12f), new Vector3(0f, 0f, 30f));
        NPCBehaviour ally = Place(Warrior, WarriorID, 3f, 9f);

        Shoot(defenders[0]);
        // Single requires the pool to hold exactly one bullet, which must be inactive once it has
        // hit.
        Transform bullet = PoolManager.Pools["Projectiles"].transform.Cast<Transform>().Single();
        Assert.False(bullet.gameObject.activeSelf);
        Assert.Equal(0f, defenders[0].Health);
        Assert.Equal(100f, ally.Health);

        Shoot(defenders[1]);
        // The second shot must reuse that same bullet rather than make a new one.
        Assert.Same(bullet, PoolManager.Pools["Projectiles"].transform.Cast<Transform>().Single());
        Assert.Equal(0f, defenders[1].Health);
        Assert.Equal(100f, defenders[2].Health);
    }

    [Fact]
    public void ExplosiveBulletDamagesEveryEnemyWithinItsRadius()
    {
        // One defender stands 2 units across from the target and one stands 5 units behind it, and
        // the blast must reach the first but not the second.
        Setup(true, new Vector3(3f, 0f, 15f), new Vector3(5f, 0f, 15f), new Vector3(3f, 0f, 20f));

        Shoot(defenders[0]);

        Assert.Equal(new[] { 0f, 0f, 100f }, defenders.Select(unit => unit.Health));
    }

    [Fact]
    public void ArcherInBattleKillsItsEnemyByBulletsAlone()
    {
        // Only the enemy at (3, 0, 24) stays; the other two are moved far off and then removed.
        Setup(false, new Vector3(3f, 0f, 24f), new Vector3(0f, 0f, 60f), new Vector3(6f, 0f, 60f));
        defenders[1].RemoveNPC();
        defenders[2].RemoveNPC();
        Manager.AwakeNPCs();

        Assert.True(RunUntil(() => Manager.TeamBCount == 0, 20f));
        // The archer must end unhurt, so the enemy died by bullets alone, and the pool must hold
        // the bullets that were fired.
        Assert.Equal(100f, archer.Health);
        Assert.NotEmpty(PoolManager.Pools["Projectiles"].transform);
    }
}
