/*
 * Wraps the A* Pathfinding Project's AIPath and Seeker so the unit walks only while StartMovement
 * has set a target; Init leaves the unit standing still.
 */
using UnityEngine;

public class NPCMovement : MonoBehaviour
{
    #region - - - - - - Movement Attributes - - - - - - 
    [Header("Movement Attributes")]
    public float MoveSpeed = 100f;
    public float RotateSpeed = 100f;
    #endregion

    #region - - - - - - Properties - - - - - - 
    private AIPath Path;
    private Seeker AISeeker;
    #endregion

    public void Init()
    {
        Path = GetComponent<AIPath>();
        AISeeker = GetComponent<Seeker>();

        Path.canSearch = false;
        Path.canMove = false;

        Path.speed = MoveSpeed;
        Path.rotationSpeed = RotateSpeed;

        AISeeker.drawGizmos = false;
    }

    public void StartMovement(Transform Target)
    {
        Path.target = Target;

        Path.canSearch = true;
        Path.canMove = true;
    }
    public void StopMovement()
    {
        Path.target = null;

        Path.canSearch = false;
        Path.canMove = false;

        // Stopping also releases the claimed path and cancels any pending path request.
        AISeeker.ReleaseClaimedPath();
        AISeeker.CancelCurrentPathRequest(true);
    }
    /// <summary>
    /// After death, the pathing components, capsule collider and RVO controller are removed, so the
    /// body stops pathing and colliding.
    /// </summary>
    public void MoverDead()
    {
        AISeeker.CancelCurrentPathRequest(true);

        Destroy(Path);
        Destroy(AISeeker);
        Destroy(GetComponent<CapsuleCollider>());
        Destroy(GetComponent<Pathfinding.RVO.RVOController>());
    }
}
