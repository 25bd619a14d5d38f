/*
 * Flat row holding one institution, group and trader, each as a string id and name.
 */
namespace RALMETEC.Broker.Plugin.Model.TransactionDetails
{
    public class InstDetialInfo
    {
        public string InstId { get; set; }
        public string InstName { get; set; }
        public string GroupId { get; set; }

        public string GroupName { get; set; }

        public string TraderId { get; set; }
        public string TraderName { get; set; }
    }
}
