using UnityEngine;

/// <summary>
/// Keeps the camera turned to its target each frame.
/// </summary>
public class ActionCamera : MonoBehaviour
{
    private Transform Target;

    public void SetTarget(Transform NewTarget)
    {
        Target = NewTarget;
    }

    private void LateUpdate()
    {
        if (Target != null)
        {
            transform.rotation = Quaternion.LookRotation(Target.position - transform.position);
        }
    }
}
