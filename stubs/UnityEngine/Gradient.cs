// Stand-in for UnityEngine.Gradient (Unity 4): only used as a type by the code.
namespace UnityEngine
{
    public sealed class Gradient
    {
    }
}
