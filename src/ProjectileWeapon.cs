using UnityEngine;

/// <summary>
/// Marks a projectile weapon; NPCWeapon keeps a field of this type.
/// </summary>
public class ProjectileWeapon : MonoBehaviour
{
}
