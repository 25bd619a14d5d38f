/*
 * Holds five strings, result, dcsId, message, operateType and Operator, with no logic or defaults.
 */
namespace RALMETEC.Bill.Plugin.Model.DcsModel
{
    public class DcsFailedResultModel
    {
        public string result { get; set; }


        public string dcsId { get; set; }

        public string message { get; set; }

        public string operateType { get; set; }

        public string Operator { get; set; }
    }
}
