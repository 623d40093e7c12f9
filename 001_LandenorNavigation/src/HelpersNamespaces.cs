// Helper namespaces imported by NavigationController_ClickToGo
namespace Landenor.Helpers.Camera
{
}

namespace Landenor.Helpers.Input
{
}
