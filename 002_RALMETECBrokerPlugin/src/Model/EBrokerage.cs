/*
 * Values are char codes: 不免佣 is '0' (48) and 免佣 is '1' (49).
 */
namespace RALMETEC.Broker.Plugin.Model
{
    //免佣金
    public enum EBrokerage
    {
        不免佣 = '0',
        免佣 = '1',
    }
}
