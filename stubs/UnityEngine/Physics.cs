// Stand-in for the Unity engine (UnityEngine): colliders, Rigidbody, Physics.Raycast over box colliders, NavMeshAgent walking straight, Camera projection.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }

        // Nearest box collider (world-space box from position, scale, center and size) along the ray, in the layers of the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool hit = false;
            // Only BoxColliders are tested, and each box is treated as axis-aligned in world
            // space, so the transform's rotation is ignored, whereas Unity tests every collider
            // type against its rotated shape.
            foreach (Object o in Object.FindObjectsOfType(typeof(BoxCollider)))
            {
                BoxCollider box = (BoxCollider)o;
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0)
                    continue;
                Vector3 c = box.transform.TransformPoint(box.center);
                Vector3 s = box.transform.lossyScale;
                Vector3 half = new Vector3(Math.Abs(s.x * box.size.x), Math.Abs(s.y * box.size.y), Math.Abs(s.z * box.size.z)) * 0.5f;
                float d;
                if (Slab(ray, c - half, c + half, out d) && d <= best)
                {
                    best = d;
                    hit = true;
                    hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = box };
                }
            }
            return hit;
        }

        static bool Slab(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
            // Because tMin starts at 0, a ray whose origin lies inside a box hits it at distance
            // 0, whereas Unity's Raycast does not report colliders that contain the ray origin.
            float tMin = 0, tMax = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax)
                    return false;
            }
            distance = tMin;
            return true;
        }
    }

    // Walks straight to its destination at its speed; no navigation mesh.
    public class NavMeshAgent : Behaviour
    {
        bool hasPathValue;
        Vector3 destinationValue;

        public float speed = 3.5f;
        public float stoppingDistance;
        public int avoidancePriority = 50;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public bool isStopped;

        public Vector3 nextPosition { get; set; }
        public Vector3 velocity { get; set; }
        public bool hasPath { get { return hasPathValue; } }
        public bool pathPending { get { return false; } }
        public Vector3 destination { get { return destinationValue; } set { SetDestination(value); } }
        public float remainingDistance { get { return hasPathValue ? Vector3.Distance(nextPosition, destinationValue) : 0; } }

        void OnEnable()
        {
            nextPosition = transform.position;
            velocity = Vector3.zero;
            hasPathValue = false;
        }

        public bool SetDestination(Vector3 target)
        {
            destinationValue = target;
            hasPathValue = true;
            // Every target is accepted and gets a straight path at once, so this never returns
            // false and pathPending stays false, unlike Unity, which can reject points off the
            // mesh and compute paths over later frames.
            return true;
        }

        public void Stop() { isStopped = true; velocity = Vector3.zero; }
        public void Resume() { isStopped = false; }
        public void ResetPath() { hasPathValue = false; velocity = Vector3.zero; }

        internal override void EngineUpdate()
        {
            if (!hasPathValue || isStopped || Time.deltaTime <= 0)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 from = nextPosition;
            Vector3 to = destinationValue - from;
            float left = to.magnitude - stoppingDistance;
            Vector3 step = left > 0 ? to.normalized * Math.Min(speed * Time.deltaTime, left) : Vector3.zero;
            nextPosition = from + step;
            velocity = step / Time.deltaTime;
            if (updatePosition)
                transform.position = nextPosition;
            // The facing snaps to the step direction within one frame, whereas Unity turns the
            // agent gradually at its angularSpeed.
            if (updateRotation && step.sqrMagnitude > 0)
                transform.rotation = Quaternion.LookRotation(new Vector3(step.x, 0, step.z).sqrMagnitude > 0 ? new Vector3(step.x, 0, step.z) : step);
        }
    }

    // A plain perspective (or orthographic) projection over the Screen size.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        public bool orthographic;
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
                {
                    if (((Camera)o).enabled && ((Camera)o).tag == "MainCamera")
                        return (Camera)o;
                }
                return null;
            }
        }

        // half the view height at distance 1 (perspective) or in world units (orthographic)
        float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * depth;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeight(local.z);
            float unit = half == 0 ? 0 : Screen.height / 2f / half;
            return new Vector3(Screen.width / 2f + local.x * unit, Screen.height / 2f + local.y * unit, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            float unit = half / (Screen.height / 2f);
            Vector3 local = new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 p = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(p, transform.forward);
            }
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1));
            return new Ray(transform.position, far - transform.position);
        }
    }
}
