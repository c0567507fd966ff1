// Stand-in for the EvreRex namespaces (EvreRex WinForms control suite) that the Dynamic Mobile
// code names only in using lines; each holds no public type.
namespace EvreRex.TButtons
{
    internal static class NamespaceMarker
    {
    }
}

namespace EvreRex.TLabels
{
    internal static class NamespaceMarker
    {
    }
}

namespace EvreRex.TouchList
{
    internal static class NamespaceMarker
    {
    }
}

namespace EvreRex.ImageControl
{
    internal static class NamespaceMarker
    {
    }
}
