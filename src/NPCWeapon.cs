/*
 * Fires a unit's attack when NPCBehaviour's attack timer elapses. Melee applies Damage straight to
 * the current target. Projectile units take a bullet from the pool, set its damage, target layer
 * and mask, and push it forward. Init must run first, because it sets the opposing team's name
 * and, for projectiles, the damage and layer mask.
 */
using UnityEngine;
using PathologicalGames;

public class NPCWeapon : MonoBehaviour
{
    private NPCBehaviour NPC_Main;

    [Header("Weapon Properties")]
    public NPCWeapons Weapon;
    public string TargetMask;

    public float DamageAmount;

    public float AttackDelay = 1f;
    public AudioClip AttackSound;

    [Header("Projectile Properties")]
    public GameObject BulletPrefab;
    public Transform ProjectileOrigin;
    public float Force = 10f;
    public float OriginOffset;

    private ProjectileWeapon projectileWeapon;
    private ProjectileBullet TempBullet;
    private int LayerIndex;
    private AudioSource Audio;

    public void Init(NPCBehaviour Behaviour)
    {
        NPC_Main = Behaviour;
        Audio = GetComponent<AudioSource>();

        if (NPCManager.Instance.IsPlayerNPC(NPC_Main.Team))
        {
            // if the Team is Team A 

            TargetMask = "TeamB";
        }
        else
        {
            // if the Team is Team B 

            TargetMask = "TeamA";
        }

        switch (Weapon)
        {
            case NPCWeapons.MELEE:

                break;

            case NPCWeapons.PROJECTILE:

                // For handling damage management
                DamageAmount = NPC_Main.Damage;

                // Get Projectile Weapon Base Layer as a Reference
                LayerIndex = 1 << LayerMask.NameToLayer(TargetMask);
                break;
        }
    }

    public void FireWeapon()
    {
        switch (Weapon)
        {
            case NPCWeapons.MELEE:

                FireMeleeWeapon();
                break;

            case NPCWeapons.PROJECTILE:

                TargetOffset();
                FireProjectileWeapon();
                break;
        }

        Audio.PlayOneShot(AttackSound);
    }
    public void FireMeleeWeapon()
    {
        NPC_Main.TargetAI_B.ReceiveDamage(NPC_Main.Damage);
    }
    public void FireProjectileWeapon()
    {
        Transform Bullet = PoolManager.Pools["Projectiles"].Spawn(BulletPrefab, ProjectileOrigin.position, ProjectileOrigin.rotation);

        TempBullet = Bullet.gameObject.GetComponent<ProjectileBullet>();

        TempBullet.BulletDamage = DamageAmount;
        TempBullet.CollisionMask = TargetMask;

        // Non-explosive bullets get the target team's layer number, while explosive ones get the
        // bit mask built in Init.
        if (!TempBullet.isExplosive)
        {
            if (TargetMask.Equals("TeamA"))
            {
                TempBullet.LayerIndex = 10;
            }
            else
            {
                TempBullet.LayerIndex = 11;
            }
        }
        else
        {
            TempBullet.LayerIndex = LayerIndex;
        }

        Bullet.GetComponent<Rigidbody>().AddForce(Bullet.transform.forward * Force);

        TempBullet = null;
    }

    private void TargetOffset()
    {
        Vector3 Direction = NPC_Main.TargetAI_T.position - ProjectileOrigin.position;
        // Raises the aim point by OriginOffset times distanceToTarget / 15, using the squared
        // distance NPCBehaviour last computed: OriginOffset 1 and a squared distance of 30 aim 2
        // units higher.
        Quaternion LookRotation = Quaternion.LookRotation(Direction + new Vector3(0f, OriginOffset * (NPC_Main.distanceToTarget / 15f), 0f));

        // Slerp clamps its factor, and deltaTime * 250 is above 1 at normal frame rates, so the
        // muzzle snaps to the new aim.
        ProjectileOrigin.rotation = Quaternion.Slerp(ProjectileOrigin.rotation, LookRotation, Time.deltaTime * 250f);
    }
}
