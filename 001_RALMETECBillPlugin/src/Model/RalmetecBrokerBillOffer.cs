using System.Collections.ObjectModel;
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 票据报价。The wire fields Id…Brokerip come from RalmetecBrokerBillOfferMvt; the rest are the
    /// offer's texts, the deal fields and the view state (IsExpanded, IsAllCheck, SelectedAmount),
    /// which notify so the grids follow them.
    /// </summary>
    public class RalmetecBrokerBillOffer : RalmetecBrokerBillOfferMvt, INotifyPropertyChanged, ICloneable
    {
        private bool isExpanded;
        private bool isAllCheck;
        private string selectedAmount;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Remark { get; set; }
        public string Texttopic { get; set; }
        public string Picture { get; set; }
        public string Opponent { get; set; }
        public string Opponentbank { get; set; }
        public string Opponentbroker { get; set; }
        public string Trader { get; set; }
        public string AcceptbankName { get; set; }
        public string DirectbankName { get; set; }
        public string Speed { get; set; }
        /// <summary>
        /// 0 新增, 1 修改, 3 成交, 4 删除
        /// </summary>
        public string Action { get; set; }
        public string QtyUnit { get; set; }
        public string PriceNum { get; set; }
        public string Limitratingvarieties { get; set; }
        /// <summary>
        /// 成交双方："bank.trader" 与经纪人
        /// </summary>
        public string CpOfr { get; set; }
        public string BrokerO { get; set; }
        public string CpBid { get; set; }
        public string BrokerB { get; set; }

        public ObservableCollection<RalmetecBrokerBillOfferdetail> OfferDetails { get; set; }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsAllCheck
        {
            get { return isAllCheck; }
            set
            {
                isAllCheck = value;
                OnPropertyChanged("IsAllCheck");
            }
        }

        /// <summary>
        /// 勾选金额，例如 "1.5亿"
        /// </summary>
        public string SelectedAmount
        {
            get { return selectedAmount; }
            set
            {
                selectedAmount = value;
                OnPropertyChanged("SelectedAmount");
            }
        }

        /// <summary>
        /// A copy of the offer and of each of its bills, so edits to the copy leave this offer as it is.
        /// </summary>
        public object Clone()
        {
            return JsonConvert.DeserializeObject<RalmetecBrokerBillOffer>(JsonConvert.SerializeObject(this));
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
