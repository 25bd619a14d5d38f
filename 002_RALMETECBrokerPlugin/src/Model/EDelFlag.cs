/*
 * A deletion marker whose value is the character code of '1', so casting it to int gives 49, not
 * 1.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public enum EDelFlag
    {
        删除 = '1',
    }
}
