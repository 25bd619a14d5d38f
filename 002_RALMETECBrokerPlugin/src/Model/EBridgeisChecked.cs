/*
 * 未知 is 999, so default(EBridgeisChecked), which is 0, is 以查看 rather than 未知.
 */
using System.ComponentModel;

namespace RALMETEC.Broker.Plugin.Model
{
	public enum EBridgeisChecked
	{
		[Description("未知")]
		未知 = 999,

		[Description("以查看")]
		以查看 = 0,

		[Description("未查看")]
		未查看 = 1,
	}
}
