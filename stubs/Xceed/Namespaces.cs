// Stand-in for Xceed.Wpf.DataGrid: a namespace that the plug-ins' using lines name and whose
// types they don't call. A namespace exists only with a type in it, hence the marker.

namespace Xceed.Wpf.DataGrid.ValidationRules
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}
