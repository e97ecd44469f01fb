// Stand-in for AutoCAD namespaces that LorreZo's files import but whose types they do not use:
// one placeholder type each, so that the namespace exists.
namespace Autodesk.AutoCAD.GraphicsInterface { internal static class NamespacePlaceholder { } }
namespace Autodesk.AutoCAD.DatabaseServices.Filters { internal static class NamespacePlaceholder { } }
namespace Autodesk.Windows { internal static class NamespacePlaceholder { } }
namespace Autodesk.AutoCAD.BoundaryRepresentation { internal static class NamespacePlaceholder { } }
namespace Autodesk.AutoCAD.GraphicsSystem { internal static class NamespacePlaceholder { } }
namespace Autodesk.AutoCAD.LayerManager { internal static class NamespacePlaceholder { } }
