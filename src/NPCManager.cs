/*
 * Keeps the two team rosters and serves as the scene-wide hub that units call into. Units register
 * and unregister here, ask for the nearest enemy or the castle, and report deaths so CheckBattle
 * can end the round. Target selection spreads attackers by only picking enemies whose
 * CurrentAttackers is below the searching team's size. At Start the manager builds a checkerboard
 * grid under each team's parent. It keeps the unit counters and on-screen counts in step with the
 * lists, and after a win it pays out the Price and XP of surviving team A units.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NPCManager : MonoBehaviour
{
    /// <summary>
    /// Pairs a unit type with the material that ChangeTeamColor returns for it.
    /// </summary>
    [System.Serializable]
    public class NPCMaterials
    {
        public NPCTypes Type;
        public Material NPCMaterial;
    }

    public List<NPCs> TeamA_NPC;
    public List<NPCs> TeamB_NPC;

    public NPCMode TeamAMode;
    public NPCMode TeamBMode;

    public NPCMaterials[] TeamAMaterials;
    public NPCMaterials[] TeamBMaterials;

    /// <summary>
    /// Set in Awake by the first manager. Units reach the manager through Instance, so it must
    /// exist before any unit initializes.
    /// </summary>
    public static NPCManager Instance { get; private set; }

    public int TeamACount;
    public int TeamBCount;
    public NPCSpawner Spawner;

    public Text TeamAQuantity;
    public Text TeamBQuantity;

    public GameObject ActionCamera;
    private bool TriggerdActionCam;

    public GameObject StatusPanel;
    public Text StatusText;
    public Text BonusCoins;
    public Text BonusXP;
    private bool LastState;

    private bool TeamState;
    private Material TempMaterial;
    private int CoinsReward;
    private int XPReward;

    #region Grid Lows

    public float Rows;
    public float Columns;
    public float CellOffset;
    public GameObject Cell;
    public Transform TeamA;
    public Transform TeamB;
    public Material TeamAM1;
    public Material TeamAM2;
    public Material TeamBM1;
    public Material TeamBM2;

    #endregion

    // Mono Behaviour | Callbacks

    private void Awake()
    {
        // A second manager leaves the existing Instance in place.
        if (Instance == null)
        {
            Instance = this;
        }
    }
    private void Start()
    {
        UpdateUIElements();
        GenerateGrid(TeamA, true, TeamAM1, TeamAM2);
        GenerateGrid(TeamB, true, TeamBM1, TeamBM2);
    }

    // Functional Logic

    public void AddToNPCList(NPCTeams Team, NPCBehaviour AI, Transform Self)
    {
        // Every team other than TeamA goes to the TeamB list.
        if (IsPlayerNPC(Team))
        {
            TeamA_NPC.Add(new NPCs(AI, Self));
            TeamACount++;
        }
        else
        {
            TeamB_NPC.Add(new NPCs(AI, Self));
            TeamBCount++;
        }

        UpdateUIElements();
    }
    public void ActivateActionCam(Transform Target)
    {
        // Only the first call moves and aims the action camera; later calls are ignored.
        if (!TriggerdActionCam)
        {
            TriggerdActionCam = true;

            ActionCamera.SetActive(true);
            ActionCamera.transform.position = Target.position;
            ActionCamera.GetComponentInChildren<ActionCamera>().SetTarget(Target);
        }
    }
    /// <summary>
    /// True when the given team has no units left in its list.
    /// </summary>
    public bool IsLastCharacter(NPCTeams team)
    {
        LastState = false;

        switch (team)
        {
            case NPCTeams.TeamA:
                if (TeamA_NPC.Count == 0)
                {
                    LastState = true;
                }
                break;

            case NPCTeams.TeamB:
                if (TeamB_NPC.Count == 0)
                {
                    LastState = true;
                }
                break;
        }

        return LastState;
    }
    public void AwakeNPCs()
    {
        // Awake Team A
        for (int i = 0; i < TeamA_NPC.Count; i++)
        {
            TeamA_NPC[i].AI.NPCAwake();
        }

        // Awake Team B
        for (int i = 0; i < TeamB_NPC.Count; i++)
        {
            TeamB_NPC[i].AI.NPCAwake();
        }
    }
    /// <summary>
    /// Entries are matched on the instance ID stored in NPCBehaviour.ID.
    /// </summary>
    public void RemoveFromNPCList(NPCTeams Team, NPCBehaviour AI, Transform Self)
    {
        if (IsPlayerNPC(Team))
        {
            for (int i = 0; i < TeamA_NPC.Count; i++)
            {
                if (TeamA_NPC[i].AI.ID.Equals(AI.ID))
                {
                    TeamA_NPC.Remove(TeamA_NPC[i]);
                    TeamACount--;
                }
            }
        }
        else
        {
            for (int i = 0; i < TeamB_NPC.Count; i++)
            {
                if (TeamB_NPC[i].AI.ID.Equals(AI.ID))
                {
                    TeamB_NPC.Remove(TeamB_NPC[i]);
                    TeamBCount--;
                }
            }
        }

        UpdateUIElements();
    }

    /// <summary>
    /// Returns the first object tagged Castle, but only for a team whose mode is Attackers. Returns
    /// null for any other team or when no castle exists.
    /// </summary>
    public Transform AssignCastleTarget(NPCTeams Team, NPCBehaviour Attacker_NPC)
    {
        if (IsTeamAttacker(Team))
        {
            if (GameObject.FindGameObjectWithTag("Castle"))
            {
                return GameObject.FindGameObjectWithTag("Castle").GetComponent<Transform>();
            }

            return null;
        }

        return null;
    }
    /// <summary>
    /// The count passed on is the searching team's own size, which caps how many attackers an
    /// eligible target may already have.
    /// </summary>
    public Transform FindNearestNPC(NPCTeams Team, Transform Attacker_T, NPCBehaviour Attacker_NPC, bool GetFromCurrentAttackers)
    {
        Transform BattleTarget = null;
        Vector3 Current = Attacker_T.position;

        // Check treated Team as Player Team
        if (IsPlayerNPC(Team))
        {
            // Player Team is "Team A" > if we need search among Current Attackers Or Search Among Main Target POI
            if (GetFromCurrentAttackers)
            {
                // Fighting back: the candidates are the units already attacking this one.
                BattleTarget = SearchForTargetNPC(TeamA_NPC.Count, Attacker_NPC.NPCAttackers, Current, Attacker_NPC);
            }
            else
            {
                BattleTarget = SearchForTargetNPC(TeamA_NPC.Count, TeamB_NPC, Current, Attacker_NPC);
            }
        }
        else // Player Team is "Team B" > if we need search among Current Attackers Or Search Among Main Target POI
        {
            if (GetFromCurrentAttackers)
            {
                BattleTarget = SearchForTargetNPC(TeamB_NPC.Count, Attacker_NPC.NPCAttackers, Current, Attacker_NPC);
            }
            else
            {
                BattleTarget = SearchForTargetNPC(TeamB_NPC.Count, TeamA_NPC, Current, Attacker_NPC);
            }
        }

        return BattleTarget;
    }
    /// <summary>
    /// Each pass j admits targets with at most j attackers. Because the nearest distance carries
    /// across passes, the result is the nearest target with fewer attackers than AttackersCount.
    /// Example: with 3 units on the team, enemies with 0, 1 or 2 attackers qualify and one with 3
    /// is skipped. With a count of 0 the loop never runs and null is returned.
    /// </summary>
    private Transform SearchForTargetNPC(int AttackersCount, List<NPCs> Targets_POI, Vector3 CurrentPos, NPCBehaviour Attacker_NPC)
    {
        Transform NearestTarget = null;
        float nearestTargetDistance = Mathf.Infinity;

        for (int j = 0; j < AttackersCount; j++)
        {
            for (int i = 0; i < Targets_POI.Count; i++)
            {
                NPCBehaviour Target_AI = Targets_POI[i].AI;

                Vector3 directionToTarget = Targets_POI[i].AITransform.position - CurrentPos;
                float dSqrToTarget = directionToTarget.sqrMagnitude;

                // Check if its the nearest target | And Not Null | And if target's current
                // attackers count is less than the current attackers count | to make sure a balanced team battle
                
                if (dSqrToTarget < nearestTargetDistance && Target_AI != null && GetAttackersCount(Target_AI) <= j)
                {
                    nearestTargetDistance = dSqrToTarget;
                    NearestTarget = Targets_POI[i].AITransform;
                }
            }

        }

        return NearestTarget;
    }
    public bool IsPlayerNPC(NPCTeams Team)
    {
        if (Team.Equals(NPCTeams.TeamA))
            return true;

        return false;
    }

    /// <summary>
    /// Scans the team's material table. The last entry whose Type matches wins; with no match, the
    /// material from the previous call is returned again.
    /// </summary>
    public Material ChangeTeamColor(NPCTeams Team, NPCTypes type)
    {
        if (IsPlayerNPC(Team))
        {
            // if npc is on player team | Color it with "Team A Materials"
            
            for (int i = 0; i < TeamAMaterials.Length; i++)
            {
                if (TeamAMaterials[i].Type == type) { TempMaterial = TeamAMaterials[i].NPCMaterial; }
            }
        }
        else
        {
            // if npc is on enemy team | color it with "Team B Materials"
            
            for (int i = 0; i < TeamBMaterials.Length; i++)
            {
                if (TeamBMaterials[i].Type == type) { TempMaterial = TeamBMaterials[i].NPCMaterial; }
            }
        }

        return TempMaterial;
    }
    /// <summary>
    /// Team A uses TeamAMode, and every other team uses TeamBMode.
    /// </summary>
    private bool IsTeamAttacker(NPCTeams Team)
    {
        if (Team.Equals(NPCTeams.TeamA))
        {
            if (TeamAMode.Equals(NPCMode.Attackers))
            {
                TeamState = true;
            }
            else
            {
                TeamState = false;
            }
        }
        else
        {
            if (TeamBMode.Equals(NPCMode.Attackers))
            {
                TeamState = true;
            }
            else
            {
                TeamState = false;
            }
        }

        return TeamState;
    }
    private int GetAttackersCount(NPCBehaviour TargetAI)
    {
        return TargetAI.CurrentAttackers;
    }

    private void UpdateUIElements()
    {
        // Both labels show list counts rather than TeamACount and TeamBCount.
        TeamAQuantity.text = TeamA_NPC.Count.ToString();
        TeamBQuantity.text = TeamB_NPC.Count.ToString();
    }
    /// <summary>
    /// Destroyed is true only when a castle reports its death. In sandbox mode, a castle loss means
    /// team A won and an empty team A list means it lost; either outcome restarts the scene after
    /// two seconds. Otherwise, an empty team A list loses the battle and a destroyed castle on team
    /// B wins it.
    /// </summary>
    public void CheckBattle(bool Destroyed, NPCTeams Team)
    {
        if (GameManager.Instance.Sandbox)
        {
            if (Destroyed)
            {
                StatusPanel.SetActive(true);
                StatusText.text = "TEAM A | VICTORY";

                StartCoroutine(EndSandbox());
            }
            else if (Team.Equals(NPCTeams.TeamA))
            {
                if (TeamA_NPC.Count == 0)
                {
                    StatusPanel.SetActive(true);
                    StatusText.text = "TEAM A | LOST";

                    StartCoroutine(EndSandbox());
                }
            }
        }
        else
        {
            switch (Team)
            {
                case NPCTeams.TeamA:

                    if (TeamA_NPC.Count == 0)
                    {
                        StatusPanel.SetActive(true);
                        StatusText.text = "BATTLE LOST !";

                        StartCoroutine(GameLoose());
                    }

                    break;

                case NPCTeams.TeamB:

                    if (Destroyed)
                    {
                        StatusPanel.SetActive(true);
                        StatusText.text = "CASTLE DESTROYED !";

                        StartCoroutine(GameWin());
                    }

                    break;
            }
        }
    }
    public void DisableSpawner()
    {
        Spawner.enabled = false;
    }
    public void EnableSpawner()
    {
        Spawner.enabled = true;
    }
    public void StartBattleNow()
    {
        MetaData.Instance.TempCharacter.Prefab = null;
    }
    /// <summary>
    /// Waits two seconds before paying out and reporting success to GameManager.
    /// </summary>
    IEnumerator GameWin()
    {
        yield return new WaitForSeconds(2f);

        CalculateBonusReward();

        GameManager.Instance.TaskComplete();
    }
    IEnumerator GameLoose()
    {
        yield return new WaitForSeconds(2f);

        GameManager.Instance.GameLoose(0);
    }
    IEnumerator EndSandbox()
    {
        yield return new WaitForSeconds(2f);

        // Reloads the active scene by build index, which resets the sandbox.
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Sums Price and XP of the team A units still listed. The totals are fields, so they add to
    /// whatever earlier calls left.
    /// </summary>
    private void CalculateBonusReward()
    {
        for (int i = 0; i < TeamA_NPC.Count; i++)
        {
            CoinsReward += TeamA_NPC[i].AI.Price;
            XPReward += TeamA_NPC[i].AI.XP;
        }

        BonusCoins.text = CoinsReward.ToString();
        BonusXP.text = XPReward.ToString();

        SaveData.Instance.Coins += CoinsReward;
        MetaData.Instance.AddXp(XPReward);
    }

    /// <summary>
    /// Rows and Columns times CellOffset give the extent along local x and z. Cells are placed
    /// every CellOffset starting from 0, and each inherits the parent's tag. Example: Rows 2,
    /// Columns 2 and CellOffset 3 give cells at x 0 and 3 and z 0 and 3, four in total.
    /// </summary>
    private void GenerateGrid(Transform ParentObj, bool isPlayer, Material M1, Material M2)
    {
        float RowDone = 0;
        float GridCounter = 0;

        while (RowDone < (Rows * CellOffset))
        {
            float ColDone = 0;
            float ColCounter = 0;

            while (ColDone < (Columns * CellOffset))
            {
                GameObject NewGridCell = Instantiate(Cell, Vector3.zero, ParentObj.rotation);

                NewGridCell.tag = ParentObj.tag;

                // Row plus column parity gives the checkerboard: (0,0) and (1,1) get M2, while
                // (0,1) and (1,0) get M1.
                if ((GridCounter + ColCounter) % 2 == 1)
                {
                    NewGridCell.GetComponent<MeshRenderer>().material = M1;
                }
                else
                {
                    NewGridCell.GetComponent<MeshRenderer>().material = M2;
                }

                NewGridCell.transform.SetParent(ParentObj);
                NewGridCell.transform.localPosition = new Vector3(RowDone, 0, ColDone);
                NewGridCell.transform.localScale = new Vector3(2.8f, 0.03f, 2.8f);

                ColDone += CellOffset;
                ColCounter += 1;

            }

            RowDone += CellOffset;
            GridCounter += 1;
        }
    }
}
