// Stand-in declarations for namespaces that the game's scripts name only in `using` lines (asset-store
// libraries and project folders not present here). Each holds one internal marker type so that the
// namespace exists; nothing in them is used.
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace Boomlagoon.JSON { internal static class NamespaceMarker { } }
namespace NodeCanvas.StateMachines { internal static class NamespaceMarker { } }
namespace com.ootii.Messages { internal static class NamespaceMarker { } }
namespace com.playgenieinc.PlayGenieSDK { internal static class NamespaceMarker { } }
namespace CompleteProject { internal static class NamespaceMarker { } }
namespace taecg.tools { internal static class NamespaceMarker { } }
namespace SmartLocalization { internal static class NamespaceMarker { } }
namespace DanielLochner.Assets.SimpleSideMenu { internal static class NamespaceMarker { } }
namespace WordMemories { internal static class NamespaceMarker { } }
namespace Store { internal static class NamespaceMarker { } }
