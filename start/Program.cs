using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part, as the engine and the player would play it: loads the battle scene, places Team A's units with
/// mouse presses, presses the battle buttons and runs frames until the battle is decided and the next scene loaded.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        BattleScene.Open(0);
        GameManager.Instance.Sandbox = args.Contains("sandbox");

        BattleScene.Place(BattleScene.Warrior, BattleScene.WarriorID, 0f, 9f);
        BattleScene.Place(BattleScene.Warrior, BattleScene.WarriorID, 6f, 9f);
        BattleScene.Place(BattleScene.Archer, BattleScene.ArcherID, 3f, 3f);

        NPCManager manager = NPCManager.Instance;
        manager.StartBattleNow();
        manager.DisableSpawner();
        manager.AwakeNPCs();

        string counts = null;
        while (manager && Time.time < 600f)
        {
            Engine.Frame();
            string now = $"Team A {manager.TeamACount} | Team B {manager.TeamBCount}";
            if (now != counts) Console.WriteLine($"{Time.time,6:F1}s  {counts = now}");
        }

        Console.WriteLine($"Status: {manager.StatusText.text}");
        Console.WriteLine($"Bonus coins: {manager.BonusCoins.text ?? "0"}, bonus XP: {manager.BonusXP.text ?? "0"}");
        Console.WriteLine($"Coins: {SaveData.Instance.Coins}, XP: {PlayerPrefs.GetInt("XP")}");
        Console.WriteLine($"Scene loaded next: {SceneManager.GetActiveScene().buildIndex}");
    }
}
