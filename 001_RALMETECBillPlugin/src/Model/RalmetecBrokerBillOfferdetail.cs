/*
 * Holds one bill of an offer in the shape the grids and JSON copies use. Only Backcolor and
 * IsToExport raise change notifications. Setting IsToExport is the only path that recomputes
 * Backcolor, from the over-limit drawee tables in Consts that match the bill's Status at that
 * moment. Nothing here repeats the check when those tables, Status or Drawee change later, so
 * Backcolor can lag until the bill is ticked or unticked again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using RALMETEC.Bill.Plugin.Utils;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 报价明细：一张票据。IsToExport (ticked for export or a deal) notifies, because the grids bind
    /// it one way while the code flips it. Setting it also marks the bill (Backcolor) when it is
    /// ticked and its drawer is over the per-drawer limit of the bill's view (Consts).
    /// </summary>
    public class RalmetecBrokerBillOfferdetail : INotifyPropertyChanged
    {
        private bool isToExport;
        private bool backcolor;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Needed by callers that build an empty bill and fill it from a data row, and by the JSON
        /// copy constructor.
        /// </summary>
        public RalmetecBrokerBillOfferdetail()
        {
        }

        /// <summary>
        /// Copies every value of detail into the new bill.
        /// </summary>
        public RalmetecBrokerBillOfferdetail(RalmetecBrokerBillOfferdetail detail)
        {
            // The copy passes through the property setters, so IsToExport's setter runs on the new
            // bill. Backcolor has a private setter and is derived there rather than copied from
            // detail.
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
        /// <summary>
        /// 订阅标记的 Visibility（票仓设置；object 使模型不依赖 WPF）
        /// </summary>
        public object IsSubscribe { get; set; }
        public string GroupId { get; set; }
        public string Billrating { get; set; }
        public string Billtype { get; set; }
        public string Limitratingvarieties { get; set; }
        public string Acceptbankname { get; set; }
        public string Directbankname { get; set; }
        public string Por { get; set; }
        public string Pod { get; set; }
        public string Bankname { get; set; }
        public string Rating { get; set; }
        public string Stime { get; set; }
        public DateTime? Maturitydate2 { get; set; }
        public decimal OriginalQty { get; set; }

        /// <summary>
        /// 单个出票人超上限
        /// </summary>
        public bool Backcolor
        {
            get { return backcolor; }
            // Private, so Backcolor changes only as a side effect of IsToExport.
            private set
            {
                backcolor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Backcolor"));
            }
        }

        /// <summary>
        /// Raises both notifications on every set, even when the value is unchanged.
        /// </summary>
        public bool IsToExport
        {
            get { return isToExport; }
            set
            {
                isToExport = value;
                // Status "1" uses the transaction table and "2" the deleted table. Any other
                // value, including null, uses the default table. For example, with Status "2" and
                // the drawee listed in DeletedraweeMoreThanSumDic, ticking sets Backcolor true.
                Dictionary<string, decimal> overLimit = Status == "1" ? Consts.TransdraweeMoreThanSumDic : Status == "2" ? Consts.DeletedraweeMoreThanSumDic : Consts.draweeMoreThanSumDic;
                // Unticking always clears the mark. The null check comes first because
                // Dictionary.ContainsKey throws on a null key.
                Backcolor = value && Drawee != null && overLimit.ContainsKey(Drawee);
                // Raised after Backcolor's own notification, so both bindings have fresh values
                // when this one fires.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsToExport"));
            }
        }
    }
}
