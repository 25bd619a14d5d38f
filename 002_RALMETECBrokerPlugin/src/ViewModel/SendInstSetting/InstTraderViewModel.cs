/*
 * One trader row in the send-institution settings. Only the two exchange contact fields raise
 * change notifications; changes to the ids and Contact are not announced to bindings.
 */
namespace RALMETEC.Broker.Plugin.ViewModel.SendInstSetting
{
    /// <summary>
    /// 发单机构的一个交易员：发单人与交易所联系人
    /// </summary>
    public class InstTraderViewModel : BaseViewModel
    {
        private string exchangeContact;
        private string exchangeQQ;

        public string InstId { get; set; }
        public string ContactId { get; set; }
        public string Contact { get; set; }
        public string IssuerId { get; set; }
        public string ExchangeContactId { get; set; }

        public string ExchangeContact
        {
            get => exchangeContact;
            set => SetProperty(ref exchangeContact, value);
        }

        public string ExchangeQQ
        {
            get => exchangeQQ;
            set => SetProperty(ref exchangeQQ, value);
        }
    }
}
