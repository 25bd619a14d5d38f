using System.ComponentModel;
using Newtonsoft.Json;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 报价明细：一张票据。IsToExport (ticked for export or a deal) notifies, because the grids bind
    /// it one way while the code flips it.
    /// </summary>
    public class RalmetecBrokerBillOfferdetail : INotifyPropertyChanged
    {
        private bool isToExport;

        public event PropertyChangedEventHandler PropertyChanged;

        public RalmetecBrokerBillOfferdetail()
        {
        }

        /// <summary>
        /// Copies every value of detail into the new bill.
        /// </summary>
        public RalmetecBrokerBillOfferdetail(RalmetecBrokerBillOfferdetail detail)
        {
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(detail), this);
        }

        public string Id { get; set; }
        public string Offerid { get; set; }
        public string Billid { get; set; }
        public string Issuedate { get; set; }
        public string Acceptbank { get; set; }
        public string Directbank { get; set; }
        public string Acceptbankid { get; set; }
        public string Directbankid { get; set; }
        public string Maturitydate { get; set; }
        public string Drawee { get; set; }
        public string Payee { get; set; }
        public string Draweeinstid { get; set; }
        public string Payeeinstid { get; set; }
        public string Acceptbanknum { get; set; }
        public string Directbanknum { get; set; }
        public string Adjust { get; set; }
        public string Qty { get; set; }
        public string Brokerid { get; set; }
        public string Brokername { get; set; }
        public string Status { get; set; }
        public string Companyid { get; set; }
        public string Terminal { get; set; }
        public string Createtime { get; set; }
        public string Updatetime { get; set; }
        public string Closeby { get; set; }
        public string Brokerip { get; set; }
        public string Acceptbanktype { get; set; }
        public string Directbanktype { get; set; }
        public decimal Profit { get; set; }
        public string Subscribe { get; set; }
        public string Pay { get; set; }
        public string Dealofferid { get; set; }
        public string Bankcode { get; set; }
        public string Trader { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// 金额（万）
        /// </summary>
        public decimal QtyNum { get; set; }

        public bool IsToExport
        {
            get { return isToExport; }
            set
            {
                isToExport = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsToExport"));
            }
        }
    }
}
