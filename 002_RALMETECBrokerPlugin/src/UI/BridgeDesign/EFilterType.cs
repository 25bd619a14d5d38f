/*
 * 全部 is -1, and the following members count up implicitly, so 编号 is 0 and Price is 3.
 */
namespace RALMETEC.Broker.Plugin.UI.BridgeDesign
{
	public enum EFilterType
	{
		全部 = -1,
		编号,
		债券,
		日期,
		Price,
	}

}
