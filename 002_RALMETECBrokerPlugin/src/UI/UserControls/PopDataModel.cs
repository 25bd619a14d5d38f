/*
 * Abstract base holding two id/name pairs plus a display string that each subclass must implement.
 */
namespace RALMETEC.Broker.Plugin.UI.UserControls
{
    public  abstract class PopDataModel
    {
        public abstract string PopShow { get; set; }

        public string Item1Id { get; set; }

        public string Item1Name { get; set; }

        public string Item2Id { get; set; }

        public string Item2Name { get; set; }

    }
}
