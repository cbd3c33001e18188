using UnityEngine;
using PathologicalGames;

public class ProjectileBullet : MonoBehaviour
{
    [Header("Set by NPCWeapon")]
    public float BulletDamage;
    public string CollisionMask;
    /// <summary>
    /// A layer number for a plain bullet, a layer mask for an explosive one.
    /// </summary>
    public int LayerIndex;

    [Header("Explosion")]
    public bool isExplosive;
    public float ExplosionRadius = 5f;

    private void OnTriggerEnter(Collider other)
    {
        if (!isExplosive)
        {
            if (other.gameObject.layer == LayerIndex)
            {
                other.GetComponent<NPCBehaviour>().ReceiveDamage(BulletDamage);
                Despawn();
            }
        }
        else if (other.gameObject.layer == LayerMask.NameToLayer(CollisionMask))
        {
            Collider[] Hits = Physics.OverlapSphere(transform.position, ExplosionRadius, LayerIndex);

            for (int i = 0; i < Hits.Length; i++)
            {
                NPCBehaviour Target = Hits[i].GetComponent<NPCBehaviour>();

                if (Target != null)
                {
                    Target.ReceiveDamage(BulletDamage);
                }
            }

            Despawn();
        }
    }
    /// <summary>
    /// Back to the pool at rest, so the next shot's force starts from zero.
    /// </summary>
    private void Despawn()
    {
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        PoolManager.Pools["Projectiles"].Despawn(transform);
    }
}
