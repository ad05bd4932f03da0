// Stand-ins for the Unity physics types (Unity engine, not available here): Rigidbody, its constraints and force
// modes, the colliders with their world bounds, ConfigurableJoint, Physics queries, RaycastHit and LayerMask.
// Nothing is simulated: a Rigidbody holds its state, forces and torques change its velocities by the ForceMode
// rules, and the host part moves things. EngineHost fires the trigger messages each physics step.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationX = 1,
        FreezeRotationY = 2,
        FreezeRotationZ = 4,
        FreezeRotation = 7
    }

    /// <summary>Holds the body's state. Its inertia tensor is the unit one and its centre of mass its origin;
    /// a kinematic body takes no forces, frozen rotation axes take no torque, and the angular velocity that a
    /// torque gives is capped at maxAngularVelocity.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public float maxAngularVelocity = 7f;
        public float maxDepenetrationVelocity;

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }

        public Vector3 worldCenterOfMass => transform.position;

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += Change(force, mode, mass);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        private void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            var w = angularVelocity + Change(torque, mode, 1f);
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = angularVelocity.x;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = angularVelocity.y;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = angularVelocity.z;
            angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
        }

        /// <summary>Force: over one physics step, divided by the mass; Acceleration: over one step; Impulse:
        /// divided by the mass; VelocityChange: as given.</summary>
        private static Vector3 Change(Vector3 amount, ForceMode mode, float inertia) => mode switch
        {
            ForceMode.Force => amount * Time.fixedDeltaTime / inertia,
            ForceMode.Acceleration => amount * Time.fixedDeltaTime,
            ForceMode.Impulse => amount / inertia,
            _ => amount
        };
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The axis-aligned world box around the collider's shape.</summary>
        internal virtual Bounds WorldBounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        internal Rigidbody Body
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal Bounds Enclose(IEnumerable<Vector3> localPoints)
        {
            var world = localPoints.Select(transform.TransformPoint).ToList();
            if (world.Count == 0) return new Bounds(transform.position, Vector3.zero);
            Vector3 min = world[0], max = world[0];
            foreach (var p in world)
                for (var i = 0; i < 3; i++)
                {
                    min[i] = Mathf.Min(min[i], p[i]);
                    max[i] = Mathf.Max(max[i], p[i]);
                }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds => Enclose(Enumerable.Range(0, 8).Select(i =>
            center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f))));
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Bounds WorldBounds => Enclose(sharedMesh != null ? sharedMesh.vertices : new Vector3[0]);
    }

    public enum ConfigurableJointMotion
    {
        Locked,
        Limited,
        Free
    }

    public class ConfigurableJoint : Component
    {
        public ConfigurableJointMotion yMotion = ConfigurableJointMotion.Free;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        internal float m_Distance;
        internal Collider m_Collider;

        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    /// <summary>The queries test the world bounds of the enabled colliders on active objects (triggers too), in
    /// the layers of the mask; a ray that starts inside a collider does not hit it.</summary>
    public static class Physics
    {
        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = ~0) =>
            Cast(origin, direction.normalized, maxDistance, layerMask).ToArray();

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            var hits = Cast(start, (end - start).normalized, (end - start).magnitude, ~0);
            hitInfo = hits.OrderBy(h => h.m_Distance).FirstOrDefault();
            return hits.Count > 0;
        }

        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var collider in EngineHost.FindLive<Collider>())
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0 &&
                    Enter(collider.WorldBounds, origin, direction, out var distance) && distance <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + direction * distance, m_Distance = distance, m_Collider = collider });
            return hits;
        }

        /// <summary>Where the ray enters the box (slab test); false when it misses or starts inside.</summary>
        private static bool Enter(Bounds box, Vector3 origin, Vector3 direction, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (var i = 0; i < 3; i++)
            {
                if (Mathf.Abs(direction[i]) < 1e-8f)
                {
                    if (origin[i] < box.min[i] || origin[i] > box.max[i]) { distance = 0f; return false; }
                    continue;
                }
                float a = (box.min[i] - origin[i]) / direction[i], b = (box.max[i] - origin[i]) / direction[i];
                near = Mathf.Max(near, Mathf.Min(a, b));
                far = Mathf.Min(far, Mathf.Max(a, b));
            }
            distance = near;
            return near <= far && near > 0f;
        }

        internal static bool Overlap(Bounds a, Bounds b)
        {
            for (var i = 0; i < 3; i++)
                if (a.min[i] > b.max[i] || a.max[i] < b.min[i]) return false;
            return true;
        }
    }

    /// <summary>A bit mask of layers. The layer names are one fixed table: those the code names, "Ground" on
    /// layer 3 (the masks 1 &lt;&lt; 3 in CameraOcclusion and CharacterLookup) and "Bike" on layer 8.</summary>
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int> { ["Ground"] = 3, ["Bike"] = 8 };
        private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => s_Layers.TryGetValue(layerName, out var layer) ? layer : -1;
    }
}
