/*
 * Fwd is 0, so an unassigned ClickPriceType field defaults to Fwd.
 */
namespace RALMETEC.Broker.Plugin.Model.Manual
{
    public enum ClickPriceType
    {
        Fwd=0,
        Fix=1
    }
}
