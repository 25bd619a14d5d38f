/*
 * Values start at 1, so default(EPriceType), which is 0, matches no named member.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public enum EPriceType
    {
        净价 = 1,
        全价 = 2,
        收益率 = 3,
        利差 = 4,
    }
}
