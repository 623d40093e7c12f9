// Stand-in for UnityEngine.CharacterController and ControllerColliderHit (Unity 4): an upright capsule that Move translates, landing on the colliders under it (CollisionFlags.Below and OnControllerColliderHit).
namespace UnityEngine
{
    public sealed class CharacterController : Collider
    {
        const float skinWidth = 0.01f;

        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;

        internal override Bounds LocalBounds()
        {
            return new Bounds(center, new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius));
        }

        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 origin = transform.TransformPoint(center) + new Vector3(motion.x, 0f, motion.z);
            float halfHeight = Mathf.Max(height, 2f * radius) * 0.5f;
            transform.position += motion;
            RaycastHit hit;
            // Only one downward ray from the centre is cast, and none while rising, so unlike
            // Unity's capsule sweep nothing sideways or above stops the move.
            if (motion.y > 0f || !Physics.Raycast(new Ray(origin, Vector3.down), out hit, halfHeight - motion.y + skinWidth))
            {
                return CollisionFlags.None;
            }
            transform.position += Vector3.up * (hit.point.y - (transform.TransformPoint(center).y - halfHeight));
            gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit(hit.collider), SendMessageOptions.DontRequireReceiver);
            return CollisionFlags.Below;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; private set; }

        internal ControllerColliderHit(Collider collider)
        {
            this.collider = collider;
        }
    }
}
