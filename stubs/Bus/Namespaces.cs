// Stand-in for the message-bus libraries (Ats.*, Atf.*, fVasco.*): namespaces that the plug-ins' using lines name and whose
// types they don't call yet. A namespace exists only with a type in it, hence the marker.

namespace Atf.Data
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Ats.CommonControls
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Ats.Foundation
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Ats.Foundation.Domain
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Ats.Foundation.Extension
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Ats.Foundation.Message.ServiceModel
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Ats.Foundation.Mo
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Ats.Foundation.Net.Zmq.CEDA
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Ats.Foundation.Utilities
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Ats.Wpf.Commmon.Message
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace fVasco.CEDA
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace fVasco.CEDA.v3
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace fVasco.CEDAExtension
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace fVasco.CEDAExtension.Helper
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace fVasco.CEDAExtension.api
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}
