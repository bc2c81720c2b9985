// Stand-in for third-party namespaces that src/ only imports (their types are never used): each just has to exist.
namespace PathologicalGames { internal class NamespaceMarker { } }
namespace Anima2D { internal class NamespaceMarker { } }
namespace AdvancedInspector { internal class NamespaceMarker { } }
namespace EasyButtons { internal class NamespaceMarker { } }
namespace SimplePeopleAnimationVol1 { internal class NamespaceMarker { } }
namespace MiniJSON { internal class NamespaceMarker { } }
namespace FullSerializer { internal class NamespaceMarker { } }
namespace RootMotion.Demos { internal class NamespaceMarker { } }
