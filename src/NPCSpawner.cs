using UnityEngine;

/// <summary>
/// Places the picked character on a Team A cell, or removes a placed Team A unit, where the player clicks.
/// </summary>
public class NPCSpawner : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray MouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit Hit;

            if (Physics.Raycast(MouseRay, out Hit))
            {
                NPCBehaviour HitNPC = Hit.transform.GetComponent<NPCBehaviour>();
                MetaData.Character Picked = MetaData.Instance.TempCharacter;

                if (HitNPC != null && NPCManager.Instance.IsPlayerNPC(HitNPC.Team))
                {
                    HitNPC.RemoveNPC();
                }
                else if (Hit.transform.CompareTag("TeamA") && Picked.Prefab != null)
                {
                    // NPCBehaviour parses the unit's MetaID from its name.
                    GameObject NewNPC = Instantiate(Picked.Prefab, Hit.transform.position, Quaternion.identity);
                    NewNPC.name = Picked.MetaID.ToString();
                }
            }
        }
    }
}
