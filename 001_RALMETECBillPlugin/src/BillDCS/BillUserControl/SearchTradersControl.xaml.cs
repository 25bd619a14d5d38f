using RALMETEC.Bill.Plugin.CRM;
using RALMETEC.Common.Model.CRM;
using System;
using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.BillDCS.BillUserControl
{
    /// <summary>
    /// Trader box: typing lists the CRM traders that match, within the institution InstKey when
    /// it is set; taking one makes it the DataContext (a DataGridDataPo) and raises
    /// SelectItemChanged. Typing over a taken trader drops it and raises SelectItemChanged with
    /// null.
    /// </summary>
    public partial class SearchTradersControl : SearchBoxControl
    {
        private const int ResultNum = 20;
        public event Action<DataGridDataPo> SelectItemChanged;

        /// <summary>The institution the search is held to; empty searches all.</summary>
        public string InstKey { get; set; }

        public SearchTradersControl()
        {
            InitializeComponent();
            Join(tbInst, dgInstResultPop, dgInstResult);
        }

        /// <summary>
        /// Empties the box and lists the traders of InstKey to take from.
        /// </summary>
        public void Reflash()
        {
            DataContext = null;
            List<DataGridDataPo> traders = string.IsNullOrWhiteSpace(InstKey) ? new List<DataGridDataPo>() : CRMService.Instance.GetContactByInst(InstKey, ResultNum);
            ShowResult(traders, traders.Count);
        }

        protected override string Shown(object entry)
        {
            return entry is DataGridDataPo trader ? trader.TraderName : "";
        }

        protected override void OnTyped(string key)
        {
            if (DataContext != null)
            {
                SetEntryKeepingText(null);
                SelectItemChanged?.Invoke(null);
            }
            List<DataGridDataPo> traders = string.IsNullOrEmpty(key) ? new List<DataGridDataPo>() : CRMService.Instance.GetContactByCondition(InstKey, key, ResultNum);
            ShowResult(traders, traders.Count);
        }

        protected override void OnPicked(object row)
        {
            DataContext = row;
            SelectItemChanged?.Invoke((DataGridDataPo)row);
        }
    }
}
