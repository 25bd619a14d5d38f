/*
 * The underlying values are the char codes 48 and 49, and casting to char gives '0' or '1'.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public enum ERemarkShow
    {
        不显示 = '0',
        显示 = '1',
    }
}
