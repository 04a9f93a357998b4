// Namespaces that the given files only name in a using directive.
namespace BelneLia.Hydraulics.PlacUtilities
{
}

namespace BelneLia.Hydraulics.Framework.FlowDriver
{
}
