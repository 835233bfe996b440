// Namespaces that game files import with a using directive (Aircraft.13.cs: Protocols.Select;
// BattleOverPanel.cs: Protocols.LogData, ProtoTransfer) but from which they use no type. A
// namespace exists for the compiler only when a type is declared in it, so each holds this one
// marker.
namespace Protocols.Select
{
    internal static class NamespaceMarker { }
}

namespace Protocols.LogData
{
    internal static class NamespaceMarker { }
}

namespace ProtoTransfer
{
    internal static class NamespaceMarker { }
}
