/*
 * Drives one combat unit through idle, search, chase, attack and death. NPCStateManager calls one
 * of these handlers per tick according to its current State, and each handler picks the next
 * state. Targets come from NPCManager, and a unit that locks onto an enemy registers itself in
 * that enemy's NPCAttackers list, so CurrentAttackers on each unit tracks how many are coming for
 * it and feeds the manager's balancing. IdleTime, VerifyTime and AttackTime advance by 0.1 per
 * handler call, not by elapsed seconds. Units without a state manager, such as the castle, only
 * use the damage path and end through CastleDeath.
 */
using System.Collections.Generic;
using UnityEngine;
public class NPCBehaviour : MonoBehaviour
{
    #region - - - - - - Variables - - - - - -

    [Header("Identity")]
    public int ID;
    public int MetaID;
    public NPCTeams Team;
    public NPCTypes NPCType;
    public int Slots;
    public int XP;
    public int Price;
    /// <summary>
    /// Counter kept alongside NPCAttackers; NPCManager reads it to spread attackers across targets.
    /// </summary>
    public int CurrentAttackers;
    /// <summary>
    /// Units currently targeting this one. AssignAttacker fills it, RemoveAttacker and
    /// RefreshAttackersList prune it, and LookForTarget searches it when it is not empty.
    /// </summary>
    public List<NPCs> NPCAttackers;

    [Header("Base Attributes")]
    public float Health = 100f;
    public float Damage = 100f;

    [Header("Attack Behaviour")]
    [Range(0f, 5000f)]
    public float AttackRange = 50f;
    public float MinAttackDelay = 2f;
    public float MaxAttackDelay = 5f;
    public int MaxAttackers = 3;
    public float IdleTime = 0.5f;
    /// <summary>
    /// Ticks needed between shots in Attack. It starts at 1 and is re-rolled after each shot to a
    /// value between MinAttackDelay and MaxAttackDelay.
    /// </summary>
    private float AttackDelay = 1f;

    // Components
    private Transform Self;
    private NPCStateManager NPC_State;
    private NPCAnimator NPC_Anim;
    private NPCMovement NPC_Mover;
    private NPCWeapon NPC_Weapon;

    // Concepts
    public float AttackTime;
    public float VerifyTime;

    // AI Targets
    public Transform TargetAI_T;
    public NPCBehaviour TargetAI_B;

    /// <summary>
    /// Squared distance from the last DistanceToTarget call; NPCWeapon reads it to raise projectile
    /// aim.
    /// </summary>
    public float distanceToTarget;
    Vector3 directionToTarget;

    public float angleToTarget;

    /// <summary>
    /// Counts Idle timeouts; the second timeout sends the unit at the castle.
    /// </summary>
    public int SearchCounter;
    #endregion


    #region - - - - - - Properties - - - - - -

    private bool TargetState;

    #endregion


    #region - - - - - - MonoBehaviour Callbacks - - - - - -

    /// <summary>
    /// Called from NPCStateManager at start. The object name must be an integer string, or
    /// int.Parse throws. Sibling components are fetched before their Init calls, and the unit
    /// registers with NPCManager last.
    /// </summary>
    public void InitializeNPCBehaviour()
    {
        // Properties
        Self = GetComponent<Transform>();
        ID = GetInstanceID();
        MetaID = int.Parse(gameObject.name);

        // Components
        NPC_State = GetComponent<NPCStateManager>();
        NPC_Anim = GetComponent<NPCAnimator>();
        NPC_Mover = GetComponent<NPCMovement>();
        NPC_Weapon = GetComponent<NPCWeapon>();

        // Functions
        NPC_Weapon.Init(this);
        NPC_Anim.Init();
        NPC_Mover.Init();

        NPCManager.Instance.AddToNPCList(Team, this, Self);
    }
    public void NPCAwake()
    {
        Destroy(GetComponent<BoxCollider>());

        NPC_State.StartNPC();
    }

    #endregion


    #region - - - - - - State Functions - - - - - -

    public void Idle()
    {
        TargetAI_T = null;
        TargetAI_B = null;

        NPC_Anim.UpdateAnimator(NPC_Anim.IdleState);
        NPC_State.ChangeNPCState(NPCStates.Idle);
        
        // Each call adds 0.1, so from the starting 0.5 about 15 calls pass before the first switch
        // to Search, and about 20 after each reset to 0.
        IdleTime += 0.1f;

        if(IdleTime >= 2f && SearchCounter < 2)
        {
            IdleTime = 0f;
            NPC_State.ChangeNPCState(NPCStates.Search);

            SearchCounter++;

            // SearchCounter is reset to 0 when it reaches 2, so the SearchCounter < 2 test holds
            // on every check. On every second timeout the unit asks NPCManager for the castle,
            // which is only returned for an attacking team, and chases it if one comes back.
            if(SearchCounter >= 2)
            {
                TargetAI_T = NPCManager.Instance.AssignCastleTarget(Team, this);
                if (TargetAI_T != null)
                {
                    TargetAI_B = TargetAI_T.GetComponent<NPCBehaviour>();
                    NPC_Mover.StartMovement(TargetAI_T);
                    NPC_State.ChangeNPCState(NPCStates.Chase);
                }

                SearchCounter = 0;
            }
        }
    }
    public void Search()
    {
        NPC_Anim.UpdateAnimator(NPC_Anim.IdleState);

        // Only searches while no target is held; otherwise the state is left as is.
        if (TargetAI_B == null)
        {
            // Drops destroyed attackers first, so LookForTarget chooses between fighting back and
            // picking a new enemy from a current list.
            RefreshAttackersList();

            if (!LookForTarget())
            {
                NPC_Mover.StopMovement();
                NPC_State.ChangeNPCState(NPCStates.Idle);
            }
            else
            {
                TargetAI_B = TargetAI_T.GetComponent<NPCBehaviour>();
                // Registering on the target raises its CurrentAttackers, which NPCManager's search
                // uses to avoid piling onto one enemy.
                TargetAI_B.AssignAttacker(Self, this);

                NPC_Mover.StartMovement(TargetAI_T);
                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
        }
    }
    public void Chase()
    {
        if (TargetAI_B != null)
        {
            NPC_Anim.UpdateAnimator(NPC_Anim.ChaseState);

            // DistanceToTarget returns a squared distance, and it is compared directly with
            // AttackRange: with AttackRange 50 the unit stops chasing once it is within about 7.07
            // units.
            if (DistanceToTarget() > AttackRange && TargetAI_B != null)
            {
                NPC_State.ChangeNPCState(NPCStates.Chase);
                // While still out of range, the target is re-checked every 30 calls (3.0 / 0.1).
                VerifyTime += 0.1f;

                if (VerifyTime >= 3f)
                {
                    VerifyTime = 0f;
                    if (!VerifyTargets())
                    {
                        ResetSearch();
                    }
                }
                
            }
            else if (DistanceToTarget() <= AttackRange && TargetAI_B != null)
            {
                NPC_Mover.StopMovement();
                NPC_Anim.UpdateAnimator(NPC_Anim.IdleState);
                NPC_State.ChangeNPCState(NPCStates.Attack);
            }
            else if (TargetAI_B == null)
            {
                NPC_Mover.StopMovement();
                NPC_State.ChangeNPCState(NPCStates.Search);
            }

        }
        else
        {
            NPC_Mover.StopMovement();
            NPC_State.ChangeNPCState(NPCStates.Search);
        }

    }
    public void Attack()
    {
        // Attack

        if (TargetAI_T != null)
        {
            if (DistanceToTarget() <= AttackRange)
            {
                // A dot product above 0.9 means the unit faces within about 26 degrees of the
                // target. LookAtTarget turns the unit on each call, so a unit that is not yet
                // aligned just rotates this tick.
                if (LookAtTarget() > 0.9f)
                {
                    // Unity's null check also catches a target destroyed since the outer test.
                    if (TargetAI_T && TargetAI_B)
                    {
                        AttackTime += 0.1f;

                        // Starts the attack animation ahead of the hit: with AttackDelay 1 it
                        // plays once AttackTime passes 0.85, and the shot fires at 1.0.
                        if(AttackTime / AttackDelay > 0.85) { NPC_Anim.UpdateAnimator(NPC_Anim.AttackState); }

                        if (AttackTime >= AttackDelay)
                        {
                            AttackTime = 0f;
                            AttackDelay = Random.Range(MinAttackDelay, MaxAttackDelay);
                            NPC_Weapon.FireWeapon();
                            
                            // After each shot, a target that is no longer valid is dropped and the
                            // unit searches again.
                            if(!VerifyTargets())
                            {
                                ResetSearch();
                            }
                            
                        }
                    }
                    else
                    {
                        NPC_Mover.StopMovement();
                        NPC_State.ChangeNPCState(NPCStates.Search);
                    }
                }
            }
            else if (DistanceToTarget() > AttackRange)
            {
                // The target moved out of range, so pathing toward it resumes.
                NPC_Mover.StartMovement(TargetAI_T);
                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
        }
        else
        {
            // If Target is null | Go back to Search Phase
            NPC_Mover.StopMovement();
            NPC_State.ChangeNPCState(NPCStates.Search);
        }


    }
    /// <summary>
    /// Order matters: the unit leaves its target's attacker list and its team list before
    /// IsLastCharacter and CheckBattle read the team count, so its own death is counted.
    /// </summary>
    public void Dead()
    {
        // Kill Animation
        GetComponentInChildren<Animator>().SetTrigger("Death");

        if(TargetAI_B)
        TargetAI_B.RemoveAttacker(this);

        NPCManager.Instance.RemoveFromNPCList(Team, this, Self);

        if(NPCManager.Instance.IsLastCharacter(Team)) { NPCManager.Instance.ActivateActionCam(Self); }

        NPCManager.Instance.CheckBattle(false, Team);

        NPC_Mover.MoverDead();
        // Hands all components to the state manager, which ends the loop and destroys them.
        NPC_State.NPCDead(NPC_State, this, NPC_Mover, NPC_Anim, NPC_Weapon);
    }
    public void RemoveNPC()
    {
        NPCManager.Instance.RemoveFromNPCList(Team, this, Self);
        Destroy(this.gameObject);
    }
    public void ReceiveDamage(float DamageAmount)
    {
        // A hit on a unit already at 0 only repeats the death transition.
        if (Health <= 0f)
        {
            if (NPC_State != null)
            {
                NPC_State.ChangeNPCState(NPCStates.Dead);
            }
            else if (NPC_State == null)
            {
                CastleDeath();
            }

            return;
        }

        // Health is floored at 0. With Health 70, a 30 hit leaves 40, while a hit of 70 or more
        // sets 0 and starts death.
        if (Health - DamageAmount > 0f)
        {
            Health -= DamageAmount;

            if (NPC_Anim != null)
            {
                NPC_Anim.UpdateAnimator(NPC_Anim.DamageState);
            }
        }
        else
        {
            Health = 0f;

            // Without a state manager, the object goes through the castle path.
            if (NPC_State != null)
            {
                NPC_State.ChangeNPCState(NPCStates.Dead);
            }
            else if (NPC_State == null)
            {
                CastleDeath();
            }
        }
    }
    /// <summary>
    /// Only objects tagged Castle end here. CheckBattle gets Destroyed true with the castle's own
    /// team, and the object is destroyed only if it has a CastleDeath component.
    /// </summary>
    private void CastleDeath()
    {
        if (gameObject.CompareTag("Castle"))
        {
            NPCManager.Instance.CheckBattle(true, Team);

            if (GetComponent<CastleDeath>())
            {
                GetComponent<CastleDeath>().CastleDeathFunc(gameObject.transform.position);
                Destroy(gameObject);
            }
        }
    }

    private void ResetSearch()
    {
        // Unregisters from the old target before forgetting it, so the target's attacker count
        // drops.
        TargetAI_B.RemoveAttacker(this);

        TargetAI_B = null;
        TargetAI_T = null;

        NPC_State.ChangeNPCState(NPCStates.Search);
    }

    /// <summary>
    /// Decides whether the current target is still worth pursuing; the result is also stored in
    /// TargetState.
    /// </summary>
    private bool VerifyTargets()
    {
        // Verify if Towers are still in Targetable Mode
        if (this.NPCAttackers.Count == 0 && this.TargetAI_T.CompareTag("Castle"))
        {
            // Fix for Projectile Weapon
            if(NPC_Weapon.Weapon.Equals(NPCWeapons.PROJECTILE)) { AttackRange = 50;}

            // A castle target counts as valid only while no unit attacks this one; projectile
            // units then also get AttackRange set back to 50.
            TargetState = true;
        }
        else
        {
            // The target stays valid while nobody attacks this unit, or when it is one of its
            // attackers.
            TargetState = this.NPCAttackers.Count == 0;
            // The break keeps the true result once a match is found; a later non-matching entry
            // would otherwise reset it to false.
            for (int i = 0; i < this.NPCAttackers.Count; i++)
            {
                if (this.NPCAttackers[i].AI.Equals(TargetAI_B))
                {
                    TargetState = true;
                    break;
                }
                else
                {
                    TargetState = false;
                }
            }
        }

        return TargetState;
    }
    /// <summary>
    /// Clears the target, then searches the enemy team when nothing attacks this unit, or this
    /// unit's own attackers so it fights back. Returns true when a transform was found.
    /// </summary>
    private bool LookForTarget()
    {
        TargetAI_T = null;
        TargetAI_B = null;

        if (this.NPCAttackers.Count == 0)
        {
            TargetAI_T = NPCManager.Instance.FindNearestNPC(Team, Self, this, false);
        }
        else if (this.NPCAttackers.Count > 0)
        {
            TargetAI_T = NPCManager.Instance.FindNearestNPC(Team, Self, this, true);
        }

        return (TargetAI_T == null) ? false : true;
    }
    /// <summary>
    /// Called by the unit that picks this one as its target.
    /// </summary>
    public void AssignAttacker(Transform Attacker_Transform, NPCBehaviour Attacker_Behaviour)
    {
        NPCAttackers.Add(new NPCs(Attacker_Behaviour, Attacker_Transform));
        CurrentAttackers += 1;
    }
    private void RefreshAttackersList()
    {
        TargetAI_T = null;
        TargetAI_B = null;

        // Unity reports destroyed components as null; i-- re-checks the index that now holds the
        // next entry.
        for (int i = 0; i < NPCAttackers.Count; i++)
        {
            if (NPCAttackers[i].AI == null)
            {
                NPCAttackers.RemoveAt(i);
                DecreaseAttacker();
                i--;
            }
        }
    }
    private void DecreaseAttacker()
    {
        // Keeps the counter from going below 0.
        if (CurrentAttackers <= 0)
        {
            CurrentAttackers = 0;
        }
        else
        {
            CurrentAttackers -= 1;
        }
    }
    /// <summary>
    /// Matches by reference; each match lowers CurrentAttackers without the floor that
    /// DecreaseAttacker applies.
    /// </summary>
    public void RemoveAttacker(NPCBehaviour Attacker)
    {
        for (int i = 0; i < NPCAttackers.Count; i++)
        {
            if (NPCAttackers[i].AI.Equals(Attacker))
            {
                NPCAttackers.RemoveAt(i);
                CurrentAttackers -= 1;
            }
        }
    }

    #endregion


    #region - - - - - - Logic Functions - - - - - -

    /// <summary>
    /// Returns the squared distance with no square root, also stored in distanceToTarget, or 0 when
    /// no target is held.
    /// </summary>
    private float DistanceToTarget()
    {
        if (TargetAI_T != null || TargetAI_B != null)
        {
            directionToTarget = TargetAI_T.position - Self.position;

            distanceToTarget = directionToTarget.sqrMagnitude;

            return distanceToTarget;
            
        }

        return 0f;
    }
    private float LookAtTarget()
    {
        Quaternion Lookrotation = Quaternion.LookRotation(TargetAI_T.position - Self.position);
        // Lerp clamps its factor to 1, and at typical frame times deltaTime * 500 is well above 1,
        // so the unit snaps to face the target.
        Self.rotation = Quaternion.Lerp(Self.rotation, Lookrotation, Time.deltaTime * 500f);

        Vector3 Direction = (TargetAI_T.position - Self.position).normalized;
        // 1 when facing the target straight on, 0 at a right angle, -1 when facing away.
        angleToTarget = Vector3.Dot(Direction, Self.forward);

        return angleToTarget;
    }

    #endregion
}
