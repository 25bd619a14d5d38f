/*
 * Values are the char codes '1' to '8' (49 to 56), so (char)EChannel.xbond gives '4'.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public enum EChannel
    {
        对话 = '1',
        请求 = '2',
        双边 = '3',
        xbond = '4',
        iDeal = '5',
        固收 = '6',
        竞价 = '7',
        大宗 = '8'
    }
}
