// Stand-in for LinqToExcel: a namespace that the plug-ins' using lines name and whose
// types they don't call yet. A namespace exists only with a type in it, hence the marker.

namespace LinqToExcel.Extensions
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}
