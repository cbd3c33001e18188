/*
 * Tints a unit's skinned mesh at Start with the material NPCManager picks for the parent unit's
 * team and type.
 */
using UnityEngine;

public class NPCMaterial : MonoBehaviour
{
    private NPCBehaviour NPC_Main;

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        NPC_Main = GetComponentInParent<NPCBehaviour>();

        SkinnedMeshRenderer SkinMesh = GetComponent<SkinnedMeshRenderer>();
        SkinMesh.material = NPCManager.Instance.ChangeTeamColor(NPC_Main.Team, NPC_Main.NPCType);
    }
}
