// Stand-in for UnityEngine.CollisionFlags (Unity 4): where a CharacterController.Move collided.
namespace UnityEngine
{
    public enum CollisionFlags
    {
        None = 0,
        Below = 4,
        CollidedBelow = 4
    }
}
