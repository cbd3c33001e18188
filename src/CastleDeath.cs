using UnityEngine;

public class CastleDeath : MonoBehaviour
{
    public GameObject DestroyedCastle;

    /// <summary>
    /// Leaves the ruins where the castle stood.
    /// </summary>
    public void CastleDeathFunc(Vector3 Position)
    {
        Instantiate(DestroyedCastle, Position, transform.rotation);
    }
}
