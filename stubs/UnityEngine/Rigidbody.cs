// Stand-in for UnityEngine.Rigidbody (Unity 4): the component and its flags; no dynamics are simulated.
namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public bool freezeRotation { get; set; }
    }
}
