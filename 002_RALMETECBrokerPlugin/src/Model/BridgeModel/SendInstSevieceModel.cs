/*
 * Plain carrier for an issue institution's id and name, decimal qty, and createby.
 */
namespace RALMETEC.Broker.Plugin.Model.BridgeModel
{
    public class SendInstSevieceModel
    {
        public string issueInstId { get; set; }
        public string issueInstName { get; set; }
        public decimal qty { get; set; }
        public string createby { get; set; }
    }
}
