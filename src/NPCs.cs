using UnityEngine;

/// <summary>
/// A unit as the manager and attacker lists hold it: its behaviour and its transform.
/// </summary>
[System.Serializable]
public class NPCs
{
    public NPCBehaviour AI;
    public Transform AITransform;

    public NPCs(NPCBehaviour AI, Transform AITransform)
    {
        this.AI = AI;
        this.AITransform = AITransform;
    }
}
