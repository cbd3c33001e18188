// Stand-in for Unity's physics, camera and input: rigidbodies moved each frame under gravity, colliders as axis-aligned boxes,
// trigger messages on first overlap, overlap and ray queries, the camera's screen rays and the mouse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;

        /// <summary>A force applied over one physics step to a body of unit mass.</summary>
        public void AddForce(Vector3 force) => velocity += force * Time.deltaTime;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;

        internal abstract Vector3 HalfSize { get; }
        internal Vector3 Min => transform.position + center - Vector3.Scale(HalfSize, transform.localScale);
        internal Vector3 Max => transform.position + center + Vector3.Scale(HalfSize, transform.localScale);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 HalfSize => size * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 HalfSize => Vector3.one * radius;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        internal override Vector3 HalfSize => new Vector3(radius, height / 2f, radius);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        private static List<Collider> Colliders() => Engine.Live().SelectMany(o => o.components.OfType<Collider>()).ToList();

        /// <summary>Moves each rigidbody, then sends OnTriggerEnter to both sides of each new overlap that has a trigger.</summary>
        internal static void Step()
        {
            List<Collider> colliders = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody body in Engine.Live().Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null))
            {
                // Every rigidbody falls and moves here, unlike Unity, where useGravity and
                // isKinematic can exempt a body; this stub also never sends OnTriggerStay or
                // OnTriggerExit.
                body.velocity += gravity * Time.deltaTime;
                body.transform.position += body.velocity * Time.deltaTime;

                foreach (Collider own in colliders.Where(c => c.gameObject == body.gameObject))
                    foreach (Collider other in colliders.Where(c => c.gameObject != body.gameObject && (c.isTrigger || own.isTrigger)))
                    {
                        if (!body.gameObject.activeInHierarchy || !Overlap(own, other)) continue;
                        now.Add((own, other));
                        if (touching.Contains((own, other))) continue;
                        Send(own.gameObject, other);
                        Send(other.gameObject, own);
                    }
            }
            touching = now;
        }

        private static void Send(GameObject target, Collider other)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
                behaviour.Send("OnTriggerEnter", other);
        }

        private static bool Overlap(Collider a, Collider b)
        {
            Vector3 min = Vector3.Max(a.Min, b.Min), max = Vector3.Min(a.Max, b.Max);
            return min.x <= max.x && min.y <= max.y && min.z <= max.z;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0
                && (Vector3.Min(Vector3.Max(position, c.Min), c.Max) - position).sqrMagnitude <= radius * radius).ToArray();
        }

        /// <summary>The nearest collider on the ray, by the slab test on its box.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.PositiveInfinity;
            foreach (Collider collider in Colliders())
            {
                // Because enter starts at 0, a box that holds the ray's origin counts as a hit at
                // distance 0, whereas Unity's Raycast does not detect colliders the ray starts
                // inside; this stub also applies no distance limit and no layer filter.
                float enter = 0f, exit = float.PositiveInfinity;
                float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z }, direction = { ray.direction.x, ray.direction.y, ray.direction.z };
                float[] min = { collider.Min.x, collider.Min.y, collider.Min.z }, max = { collider.Max.x, collider.Max.y, collider.Max.z };
                for (int axis = 0; axis < 3; axis++)
                {
                    float t1 = (min[axis] - origin[axis]) / direction[axis], t2 = (max[axis] - origin[axis]) / direction[axis];
                    if (float.IsNaN(t1) || float.IsNaN(t2)) continue;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    hitInfo = new RaycastHit { collider = collider };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public struct LayerMask
    {
        private static string[] layers;

        /// <summary>The layer's number, as ProjectSettings/TagManager.asset names it; -1 for a name it lacks.</summary>
        public static int NameToLayer(string layerName)
        {
            layers ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
                .SkipWhile(line => line.Trim() != "layers:").Skip(1)
                .TakeWhile(line => line.StartsWith("  - ")).Select(line => line.Substring(4).Trim()).ToArray();
            return Array.IndexOf(layers, layerName);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080, unlike Unity, which reports the actual window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Input
    {
        internal static bool pressed;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only button 0 can report a press here, whereas Unity tracks each mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main => Engine.Live().Where(o => o.CompareTag("MainCamera")).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        private float Height => MathF.Tan(fieldOfView * MathF.PI / 360f);
        private float Width => Height * Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 view = new Vector3((pos.x / Screen.width * 2f - 1f) * Width, (pos.y / Screen.height * 2f - 1f) * Height, 1f);
            // The ray starts at the camera's position, while a perspective camera in Unity starts
            // it on the near clip plane.
            return new Ray(transform.position, transform.rotation * view);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((view.x / view.z / Width + 1f) / 2f * Screen.width, (view.y / view.z / Height + 1f) / 2f * Screen.height, view.z);
        }
    }
}
