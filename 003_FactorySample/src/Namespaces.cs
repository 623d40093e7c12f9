// Namespaces imported by the app's panels and back-office service (nothing of them is used)
namespace Elvevel
{
}

namespace RALVETO.Commons
{
}

namespace RALVETO.Navigation
{
}

namespace RALVETO.Parcours
{
}

namespace Helpers
{
}
