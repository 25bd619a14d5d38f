/*
 * Carries a bond's code, short name, type and subtype as plain fields.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public class BondsInfoPo
    {
        public string GoodsCode;
        public string GoodsShortname;
        public string Goodstype;
        public string Subtype;
    }
}
