// Stand-in for the host framework's plug-in registry values (RALMETEC.Frame.Utils): the area key of
// each plug-in, the tag of a templated plug-in, and the host's load switches.
namespace RALMETEC.Frame.Utils
{
    public enum PluginArea
    {
        Bill = 20,
        Broker = 30,
        Matching = 40
    }

    public enum TagArea
    {
        Template = 99
    }

    public static class LoadConfig
    {
        /// <summary>Whether the host loads the bond data.</summary>
        public static bool LoadBond { get; set; }
    }
}
