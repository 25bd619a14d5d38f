/*
 * Holds three string fields for a deal date, a settlement date and a settlement type, with no
 * parsing.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public class CalSettleDatePo
    {
        public string dealDate;
        public string settlementDate;
        public string settlementType;
    }
}
