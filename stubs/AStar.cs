// Stand-in for the A* Pathfinding package (AIPath, Seeker, RVOController): with no graph, the path is a straight line
// to the target; the Seeker holds it and the pending request, and RVOController does no avoidance.
using UnityEngine;

public class Seeker : MonoBehaviour
{
    public bool drawGizmos = true;
    internal Transform pendingRequest, path;

    private void Update()
    {
        if (!(pendingRequest is null)) { path = pendingRequest; pendingRequest = null; }
    }

    public void ReleaseClaimedPath() => path = null;

    public void CancelCurrentPathRequest(bool pool) => pendingRequest = null;
}

public class AIPath : MonoBehaviour
{
    public Transform target;
    public bool canSearch = true;
    public bool canMove = true;
    public float speed = 3f;
    public float rotationSpeed = 360f;

    /// <summary>Asks the Seeker for a path to the target each frame, and moves and turns along the one it holds.</summary>
    private void Update()
    {
        Seeker seeker = GetComponent<Seeker>();
        if (canSearch && target) seeker.pendingRequest = target;
        if (!canMove || !seeker.path) return;

        Vector3 toEnd = seeker.path.position - transform.position;
        toEnd.y = 0f;
        float step = speed * Time.deltaTime;
        if (toEnd.magnitude < 0.01f) return;
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(toEnd), rotationSpeed / 180f * Time.deltaTime);
        transform.position += toEnd.magnitude > step ? toEnd.normalized * step : toEnd;
    }
}

namespace Pathfinding.RVO
{
    public class RVOController : MonoBehaviour
    {
    }
}
