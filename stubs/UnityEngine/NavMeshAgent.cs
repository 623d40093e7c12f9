// Stand-in for UnityEngine.NavMeshAgent (Unity 4): no navigation mesh is baked; a collider under the agent stands for it, and the agent goes straight to its destination at its speed, turning at its angular speed.
namespace UnityEngine
{
    public sealed class NavMeshAgent : Behaviour
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool hasPath { get; private set; }
        /// <summary>
        /// Always false here; Unity can report true while a path is still being computed.
        /// </summary>
        public bool pathPending { get { return false; } }
        public Vector3 velocity { get; private set; }

        public float remainingDistance
        {
            get { return hasPath ? Vector3.Distance(transform.position - Vector3.up * baseOffset, _destination) : 0f; }
        }

        Vector3 _destination;
        bool _stopped;

        void OnEnable()
        {
            _stopped = false;
            if (!Physics.Raycast(transform.position + Vector3.up * 0.01f, Vector3.down))
            {
                Debug.LogWarning("Failed to create agent because there is no valid NavMesh");
            }
        }

        void OnDisable()
        {
            ResetPath();
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            hasPath = true;
            // Always true here; Unity returns false when the request fails, as for an agent off
            // the NavMesh.
            return true;
        }

        public void Stop()
        {
            Stop(false);
        }

        /// <summary>
        /// stopUpdates is ignored here; in Unity, true also halts position and rotation updates.
        /// </summary>
        public void Stop(bool stopUpdates)
        {
            _stopped = true;
            velocity = Vector3.zero;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        void Update()
        {
            float remaining = remainingDistance;
            if (!hasPath || _stopped || remaining <= stoppingDistance || remaining < 1e-4f)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 direction = (_destination - (transform.position - Vector3.up * baseOffset)) / remaining;
            velocity = direction * speed;
            if (updatePosition)
            {
                transform.position += direction * Mathf.Min(speed * Time.deltaTime, remaining);
            }
            Vector3 flat = new Vector3(direction.x, 0f, direction.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
            }
        }
    }
}
