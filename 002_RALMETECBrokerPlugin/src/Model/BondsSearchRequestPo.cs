/*
 * Holds two paging ints, two date strings and a string array of subtypes, with no logic or
 * defaults.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public class BondsSearchRequestPo
    {
        public int PageNum;
        public int PageSize;
        public string BondModifyDate;
        public string BondListInfoModifyDate;
        public string[] BondSubtypes;
    }
}
