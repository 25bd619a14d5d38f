/*
 * Fee query request that extends the shared request base with proxyInstId.
 */
namespace RALMETEC.Broker.Plugin.Model.DesignModel
{
    public class QueryFeeRequestPo : BaseRequestPo
    {
        public string proxyInstId { get; set; }
    }
}
