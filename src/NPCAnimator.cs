using UnityEngine;

public class NPCAnimator : MonoBehaviour
{
    [Header("Animator Triggers")]
    public string IdleState = "Idle";
    public string ChaseState = "Chase";
    public string AttackState = "Attack";
    public string DamageState = "Damage";

    private Animator Anim;
    private string CurrentState;

    public void Init()
    {
        Anim = GetComponentInChildren<Animator>();
    }
    /// <summary>
    /// The state methods call this every tick, so a trigger is set only when it differs from the last one.
    /// </summary>
    public void UpdateAnimator(string State)
    {
        if (!State.Equals(CurrentState))
        {
            CurrentState = State;
            Anim.SetTrigger(State);
        }
    }
}
