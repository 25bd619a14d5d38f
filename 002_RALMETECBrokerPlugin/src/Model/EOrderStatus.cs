/*
 * Each value is a char code; for example, BrokerB确认 is 'E' (69), and casting to char gives the
 * letter back.
 */
namespace RALMETEC.Broker.Plugin.Model
{
	public enum EOrderStatus
	{
		新意向 = '0',
		BrokerB确认 = 'E',
		BrokerB拒绝 = 'F',
		BrokerA确认 = 'G',
		BrokerA拒绝 = 'H',
		交易撤销 = 'C',
		手工录入 = 'I',
		订单删除 = 'D',
	}
}
