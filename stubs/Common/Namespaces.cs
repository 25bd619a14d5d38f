// Stand-in for the host's common libraries (RALMETEC.Common.*, RALMETEC.Data.*, RALMETEC.Foundation.*, RALMETEC.FutureCommission.*): namespaces that the plug-ins' using lines name and whose
// types they don't call yet. A namespace exists only with a type in it, hence the marker.

namespace RALMETEC.Common.Config.ModuleConfig
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.Controllers
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.Converters
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.Extend
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.Factory
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.FileHelper
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.Helpers
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.Intf.CRM
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.Model.CEDA
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.Model.M
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.P.ProtoBuffer.Collections
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.Tools
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.Util
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Common.Utility
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Data.Plugin.Org
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Foundation.Core
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Foundation.Core.Helpers
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.FutureCommission.CEDA.API
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.FutureCommission.CEDA.Entity.OilSearch.Model
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}
