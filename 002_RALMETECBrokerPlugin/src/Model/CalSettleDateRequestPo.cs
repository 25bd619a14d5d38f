/*
 * Holds only a settlement type as a string, with no validation or default.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public class CalSettleDateRequestPo
    {
        public string SettlementType;
    }
}
