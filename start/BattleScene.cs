/*
 * Builds the battle scene in code and drives it as a player would. Build makes the main camera, a
 * cell prefab, the status UI and action camera, an NPCManager wired to them, the singleton holder,
 * the projectile pool, the Warrior and Archer prefabs, three Team B defenders and a castle. Open
 * maps build indices 0 and 1 to Build and runs the load. Press and Place then click through the
 * main camera, so they need a built scene.
 */
using System.Linq;
using PathologicalGames;
using Pathfinding.RVO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the battle scene as the scene file and its prefabs would hold it (no art: blank placeholders). It is the one
/// scene builder: the start and the tests load their scenes through it.
/// </summary>
public static class BattleScene
{
    /// <summary>
    /// These are copied into the manager's grid size, and Rows also counts Team B's defenders. The
    /// IDs become unit names, which NPCBehaviour reads as MetaID.
    /// </summary>
    public const int Rows = 3, Columns = 4;
    public const int WarriorID = 1, ArcherID = 2;

    /// <summary>
    /// Build sets these; both are null until it runs.
    /// </summary>
    public static GameObject Warrior { get; private set; }
    public static GameObject Archer { get; private set; }

    public static void Build()
    {
        // The MainCamera tag is what lets Camera.main find this camera for Press and for
        // NPCSpawner's raycast.
        GameObject mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
        mainCamera.AddComponent<Camera>();
        mainCamera.transform.position = new Vector3(3f, 14f, -8f);
        mainCamera.transform.rotation = Quaternion.LookRotation(new Vector3(3f, 0f, 4.5f) - mainCamera.transform.position);

        // Made as a prefab asset, so it stays out of the scene and is only cloned. The BoxCollider
        // gives mouse raycasts something to hit.
        GameObject cell = Engine.Prefab("Cell");
        cell.AddComponent<MeshRenderer>();
        cell.AddComponent<BoxCollider>();

        GameObject statusPanel = new GameObject("StatusPanel");
        GameObject actionCamera = new GameObject("ActionCamera");
        GameObject actionCameraLens = Child("Camera", actionCamera);
        // The lens sits 4 up and 8 behind its parent; its ActionCamera turns it toward the target
        // in LateUpdate.
        actionCameraLens.transform.localPosition = new Vector3(0f, 4f, -8f);
        actionCameraLens.AddComponent<Camera>();
        actionCameraLens.AddComponent<ActionCamera>();

        NPCManager manager = new GameObject("NPCManager").AddComponent<NPCManager>();
        manager.TeamAMode = NPCMode.Attackers;
        manager.TeamBMode = NPCMode.Defenders;
        manager.TeamAMaterials = TeamMaterials("TeamA");
        manager.TeamBMaterials = TeamMaterials("TeamB");
        manager.Spawner = new GameObject("NPCSpawner").AddComponent<NPCSpawner>();
        manager.TeamAQuantity = new GameObject("TeamAQuantity").AddComponent<Text>();
        manager.TeamBQuantity = new GameObject("TeamBQuantity").AddComponent<Text>();
        manager.ActionCamera = actionCamera;
        manager.StatusPanel = statusPanel;
        manager.StatusText = Child("StatusText", statusPanel).AddComponent<Text>();
        manager.BonusCoins = Child("BonusCoins", statusPanel).AddComponent<Text>();
        manager.BonusXP = Child("BonusXP", statusPanel).AddComponent<Text>();
        manager.Rows = Rows;
        manager.Columns = Columns;
        manager.CellOffset = 3f;
        manager.Cell = cell;
        manager.TeamA = new GameObject("TeamA") { tag = "TeamA" }.transform;
        manager.TeamB = new GameObject("TeamB") { tag = "TeamB" }.transform;
        manager.TeamB.position = new Vector3(0f, 0f, 24f);
        manager.TeamAM1 = new Material { name = "TeamA Light" };
        manager.TeamAM2 = new Material { name = "TeamA Dark" };
        manager.TeamBM1 = new Material { name = "TeamB Light" };
        manager.TeamBM2 = new Material { name = "TeamB Dark" };
        // Both start inactive, so the lens's ActionCamera gets neither Awake nor LateUpdate until
        // actionCamera is activated.
        statusPanel.SetActive(false);
        actionCamera.SetActive(false);

        // After a scene load the old singletons are destroyed and compare equal to null, so the
        // Awake checks of these new components make them the Instances.
        GameObject game = new GameObject("GameManager");
        game.AddComponent<GameManager>();
        game.AddComponent<SaveData>();
        MetaData meta = game.AddComponent<MetaData>();

        GameObject projectiles = new GameObject("Projectiles");
        // The pool is built inactive so that its Awake waits until poolName is set;
        // ProjectileBullet despawns into the pool of this name.
        projectiles.SetActive(false);
        projectiles.AddComponent<SpawnPool>().poolName = "Projectiles";
        projectiles.SetActive(true);

        Warrior = Unit("Warrior", NPCTypes.Warrior, 50, 10);
        Archer = Unit("Archer", NPCTypes.Archer, 80, 15);
        NPCWeapon bow = Archer.GetComponent<NPCWeapon>();
        bow.Weapon = NPCWeapons.PROJECTILE;
        bow.Force = 1500f;
        // Raises the aim by as much as gravity lowers a bullet of this speed.
        bow.OriginOffset = 0.08f;
        bow.ProjectileOrigin = Child("ProjectileOrigin", Archer).transform;
        bow.ProjectileOrigin.localPosition = new Vector3(0f, 1.5f, 0.6f);
        bow.BulletPrefab = Engine.Prefab("Bullet");
        // A trigger collider, so bullets report hits through OnTriggerEnter.
        bow.BulletPrefab.AddComponent<SphereCollider>().isTrigger = true;
        bow.BulletPrefab.GetComponent<SphereCollider>().radius = 0.2f;
        bow.BulletPrefab.AddComponent<Rigidbody>();
        bow.BulletPrefab.AddComponent<ProjectileBullet>().ExplosionRadius = 3f;
        // This overrides the 4 that Unit gives every unit.
        Archer.GetComponent<NPCBehaviour>().AttackRange = 300f;
        // TempCharacter is not null here because AddComponent fills [Serializable] fields. The
        // default pick is the Warrior.
        meta.TempCharacter.Prefab = Warrior;
        meta.TempCharacter.MetaID = WarriorID;

        // Team B's defenders stand on the front column of their grid; their blows are half as strong.
        for (int row = 0; row < Rows; row++)
        {
            // Rows 0, 1 and 2 give x = 0, 3 and 6 at z 24, each turned to face -z.
            GameObject defender = Object.Instantiate(Warrior, manager.TeamB.position + new Vector3(row * manager.CellOffset, 0f, 0f), Quaternion.LookRotation(-Vector3.forward));
            // Without this the clone would be named "Warrior(Clone)".
            defender.name = WarriorID.ToString();
            defender.GetComponent<NPCBehaviour>().Team = NPCTeams.TeamB;
            defender.GetComponent<NPCBehaviour>().Damage = 50f;
        }

        GameObject castle = new GameObject("Castle") { tag = "Castle", layer = 11 };
        castle.transform.position = new Vector3(3f, 0f, 42f);
        // As a Team B NPCBehaviour with 300 health, the castle takes damage as a unit does.
        NPCBehaviour keep = castle.AddComponent<NPCBehaviour>();
        keep.Team = NPCTeams.TeamB;
        keep.Health = 300f;
        BoxCollider walls = castle.AddComponent<BoxCollider>();
        walls.size = new Vector3(6f, 6f, 6f);
        // A cube 6 on each side, raised by half its height so its base rests at y 0.
        walls.center = new Vector3(0f, 3f, 0f);
        castle.AddComponent<CastleDeath>().DestroyedCastle = Engine.Prefab("Castle Ruins");
    }

    /// <summary>Registers this builder for build indices 0 and 1, loads that scene and runs the frame that starts it.</summary>
    public static void Open(int buildIndex)
    {
        // Both indices run Build, so TaskComplete's load of index + 1 from scene 0 rebuilds the
        // same battle.
        Engine.RegisterScene(0, Build);
        Engine.RegisterScene(1, Build);
        SceneManager.LoadScene(buildIndex);
        // At 0.02 s per frame from time 0 this is two frames: the first loads the scene at its
        // end, and the second sends Start to the new behaviours.
        Engine.Run(0.04f);
    }

    /// <summary>The player's click on what stands at the target's place.</summary>
    public static void Press(Transform target)
    {
        // The main camera turns the target's world point into a screen point. Engine.Press holds
        // the button for one frame, in which NPCSpawner raycasts from that point.
        Engine.Press(Camera.main.WorldToScreenPoint(target.position));
    }

    /// <summary>The player picks a character and clicks the Team A cell at (x, z) of the grid; the unit starts a frame later.</summary>
    public static void Place(GameObject prefab, int metaID, float x, float z)
    {
        MetaData.Instance.TempCharacter.Prefab = prefab;
        MetaData.Instance.TempCharacter.MetaID = metaID;
        Press(Cell(NPCManager.Instance.TeamA, x, z));
        Engine.Frame();
    }

    public static Transform Cell(Transform team, float x, float z)
    {
        // This matches exact local x and z, such as (3, 3); First throws InvalidOperationException
        // when no child of team is there.
        return team.Cast<Transform>().First(cell => cell.localPosition.x == x && cell.localPosition.z == z);
    }

    /// <summary>
    /// Builds a prefab asset, so its behaviours wake only in clones made by Instantiate.
    /// </summary>
    private static GameObject Unit(string name, NPCTypes type, int price, int xp)
    {
        GameObject unit = Engine.Prefab(name);
        unit.AddComponent<NPCStateManager>().UpdateDelay = 0.1f;
        NPCBehaviour behaviour = unit.AddComponent<NPCBehaviour>();
        behaviour.NPCType = type;
        behaviour.Slots = 1;
        behaviour.Price = price;
        behaviour.XP = xp;
        behaviour.AttackRange = 4f;
        unit.AddComponent<NPCAnimator>();
        NPCMovement mover = unit.AddComponent<NPCMovement>();
        mover.MoveSpeed = 4f;
        mover.RotateSpeed = 360f;
        unit.AddComponent<NPCWeapon>().AttackSound = new AudioClip();
        unit.AddComponent<AIPath>();
        unit.AddComponent<Seeker>();
        unit.AddComponent<RVOController>();
        unit.AddComponent<AudioSource>();
        BoxCollider picker = unit.AddComponent<BoxCollider>();
        // 1 by 2 by 1, centred 1 up so it spans y 0 to 2. It is on the root, where NPCSpawner's
        // GetComponent looks for the NPCBehaviour.
        picker.size = new Vector3(1f, 2f, 1f);
        picker.center = Vector3.up;
        unit.AddComponent<CapsuleCollider>().center = Vector3.up;

        // The Animator sits on a Body child, which NPCAnimator's Init reaches with
        // GetComponentInChildren.
        GameObject body = Child("Body", unit);
        body.AddComponent<Animator>();
        body.AddComponent<SkinnedMeshRenderer>();
        body.AddComponent<NPCMaterial>();
        return unit;
    }

    private static NPCManager.NPCMaterials[] TeamMaterials(string team)
    {
        return new[]
        {
            new NPCManager.NPCMaterials { Type = NPCTypes.Warrior, NPCMaterial = new Material { name = team + " Warrior" } },
            new NPCManager.NPCMaterials { Type = NPCTypes.Archer, NPCMaterial = new Material { name = team + " Archer" } }
        };
    }

    private static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent?.transform);
        return child;
    }
}
