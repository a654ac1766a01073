// Stand-in for the Unity engine (not the engine itself): plain navigation in straight lines over a
// walkable rectangle that the host sets (Engine.walkableArea).
using System;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8;
        public float stoppingDistance;
        public int avoidancePriority = 50;
        public bool isStopped;
        [NonSerialized] Vector3 _destination;
        [NonSerialized] bool _hasPath;

        // Disabling the agent drops its path, as the engine does.
        public override bool enabled
        {
            get { return base.enabled; }
            set { base.enabled = value; if (!value) _hasPath = false; }
        }

        static bool Inside(Vector3 p)
        {
            Rect r = Engine.walkableArea;
            return p.x >= r.xMin && p.x <= r.xMax && p.z >= r.yMin && p.z <= r.yMax;
        }

        static Vector3 Clamp(Vector3 p)
        {
            Rect r = Engine.walkableArea;
            return new Vector3(Mathf.Clamp(p.x, r.xMin, r.xMax), p.y, Mathf.Clamp(p.z, r.yMin, r.yMax));
        }

        public bool isOnNavMesh => isActiveAndEnabled && Inside(transform.position);

        Vector3 Flat(Vector3 target) => new Vector3(target.x - transform.position.x, 0, target.z - transform.position.z);

        public float remainingDistance => _hasPath ? Flat(_destination).magnitude : 0;

        public bool SetDestination(Vector3 target)
        {
            _destination = Clamp(target);
            _hasPath = true;
            return true;
        }

        public void Move(Vector3 offset)
        {
            if (isActiveAndEnabled) transform.position = Clamp(transform.position + offset);
        }

        /// <summary>True when the straight line to the target leaves the walkable area; hit is where it does.</summary>
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
        {
            Vector3 from = transform.position, line = targetPosition - from;
            float t = 1;
            Rect r = Engine.walkableArea;
            if (line.x > 0) t = Math.Min(t, (r.xMax - from.x) / line.x);
            if (line.x < 0) t = Math.Min(t, (r.xMin - from.x) / line.x);
            if (line.z > 0) t = Math.Min(t, (r.yMax - from.z) / line.z);
            if (line.z < 0) t = Math.Min(t, (r.yMin - from.z) / line.z);
            t = Math.Max(t, 0);
            hit = new NavMeshHit { position = from + line * t };
            return t < 1;
        }

        // Moves toward the destination at speed until within stoppingDistance, facing its way.
        internal void Step(float dt)
        {
            if (!isActiveAndEnabled || isStopped || !_hasPath) return;
            Vector3 way = Flat(_destination);
            float distance = way.magnitude;
            if (distance <= stoppingDistance || distance < 1e-4f) return;
            float step = Math.Min(speed * dt, distance - stoppingDistance);
            transform.position = Clamp(transform.position + way / distance * step);
            transform.rotation = Quaternion.LookRotation(way);
        }
    }
}
