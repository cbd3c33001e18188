using System;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test opens the battle scene through BattleScene, with Random seeded, and plays it with the engine stand-in.
/// </summary>
public abstract class SceneTest
{
    protected static NPCManager Manager => NPCManager.Instance;

    protected static void Open(int buildIndex = 0)
    {
        UnityEngine.Random.InitState(7);
        BattleScene.Open(buildIndex);
    }

    protected static NPCBehaviour Place(GameObject prefab, int metaID, float x, float z)
    {
        BattleScene.Place(prefab, metaID, x, z);
        return Manager.TeamA_NPC[Manager.TeamA_NPC.Count - 1].AI;
    }

    /// <summary>Runs frames until the condition holds, for at most that many seconds; returns whether it held.</summary>
    protected static bool RunUntil(Func<bool> done, float seconds)
    {
        for (float end = Time.time + seconds; !done(); Engine.Frame())
            if (Time.time >= end) return false;
        return true;
    }
}
