/*
 * Runs a unit's state machine. At Start it sets the unit's layer and initializes NPCBehaviour.
 * Once StartNPC is called, a coroutine calls the handler for the current State every UpdateDelay
 * seconds until the unit dies. Handlers change State through ChangeNPCState, so a new state takes
 * effect on the next tick.
 */
using UnityEngine;
using System.Collections;

public class NPCStateManager : MonoBehaviour
{
    [Header("States")]
    public NPCStates State;
    public bool IsAlive = true;
    public float UpdateDelay;
    private WaitForSeconds NPCUpdateDelay;

    // Components
    private NPCBehaviour NPC_Main;

    private void Start()
    {
        InitializeNPC();
    }
    private void InitializeNPC()
    {
        NPC_Main = GetComponent<NPCBehaviour>();

        // One wait object is reused by every loop iteration.
        NPCUpdateDelay = new WaitForSeconds(UpdateDelay);

        NPCAttributes();
        NPC_Main.InitializeNPCBehaviour();
    }
    private void NPCAttributes()
    {
        if (NPCManager.Instance.IsPlayerNPC(NPC_Main.Team))
        {
            // Team A units go on layer 10 and all others on 11; NPCWeapon uses the same numbers
            // for bullet layers.
            gameObject.layer = 10;
        }
        else
        {
            gameObject.layer = 11;
        }
    }
    public void StartNPC()
    {
        StartCoroutine(FSM());
    }
    private IEnumerator FSM()
    {
        while (IsAlive)
        {
            switch (State)
            {
                case NPCStates.Idle:
                    NPC_Main.Idle();
                    break;

                case NPCStates.Search:
                    NPC_Main.Search();
                    break;

                case NPCStates.Chase:
                    NPC_Main.Chase();
                    break;

                case NPCStates.Attack:
                    NPC_Main.Attack();
                    break;

                case NPCStates.Dead:
                    NPC_Main.Dead();
                    break;
            }

            yield return NPCUpdateDelay;
        }
    }
    public void ChangeNPCState(NPCStates CurrentState)
    {
        if (!this.State.Equals(CurrentState))
        {
            State = CurrentState;
        }
    }
    /// <summary>
    /// Ends the loop and removes weapon and mover at once, then behaviour and animator after one
    /// second. This component is destroyed last.
    /// </summary>
    public void NPCDead(NPCStateManager StateManager, NPCBehaviour Behaviour, NPCMovement Mover, NPCAnimator Anim, NPCWeapon Weapon)
    {
        IsAlive = false;
        Destroy(Behaviour, 1f);
        Destroy(Mover);
        Destroy(Anim, 1f);
        Destroy(Weapon);
        StopAllCoroutines();
        gameObject.name += "(DEAD)";
        Destroy(StateManager);
    }
}
