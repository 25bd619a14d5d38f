// Stand-in for the host framework (RALMETEC.Frame.*, RALMETEC.FrameExtend.*): namespaces that the plug-ins' using lines name and whose
// types they don't call yet. A namespace exists only with a type in it, hence the marker.

namespace RALMETEC.Frame
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.Alerts
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.Controls
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.Core
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.CustomControl
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.Entity
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.SDK.Controls
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.SDK.Utils
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.SDK.Win32
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.SystemCommon
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.SystemCommon.Event
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.SystemCommon.Extension
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.UI.Design
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.UI.Utils
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.Util
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.Util.Extension
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.Utils.P.ProtoBuffer
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.Utils.Report
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.Utils.UIUtil
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.Frame.WebApi
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace RALMETEC.FrameExtend.Thread
{
    /// <summary>Marks the namespace as present.</summary>
    public static class NamespaceMarker
    {
    }
}
