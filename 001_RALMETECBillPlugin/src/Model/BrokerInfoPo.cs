namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 经纪人 (CRM broker row). The names are the CRM column names. ToString gives the broker's
    /// name, which the search boxes show.
    /// </summary>
    public class BrokerInfoPo
    {
        public string Idb_key { get; set; }
        public string AccountId { get; set; }
        public string AccountName { get; set; }
        public string Account { get; set; }
        public string UpdateTime { get; set; }
        public string PinYin { get; set; }
        public string Term_ids { get; set; }
        public string SerialNumber { get; set; }

        public override string ToString()
        {
            return this.AccountName;
        }
    }
}
