// Stand-in for UnityEngine.AnimationCurve (Unity 4): only used as a type by the code.
namespace UnityEngine
{
    public sealed class AnimationCurve
    {
    }
}
