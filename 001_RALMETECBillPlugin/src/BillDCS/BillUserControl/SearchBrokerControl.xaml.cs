using RALMETEC.Bill.Plugin.CRM;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Common.CRM;
using System;
using System.Data;
using System.Windows;

namespace RALMETEC.Bill.Plugin.BillDCS.BillUserControl
{
    /// <summary>
    /// Broker box, after CommonControl.SearchBrokerControl: typing lists the CRM brokers that
    /// match and takes the one whose name is typed in full; taking one from the list makes it
    /// the DataContext (a BrokerInfoPo) and SelectValuet. Left empty, the box raises
    /// SetContentEmpty and then shows DefaultBrokerInfo.
    /// </summary>
    public partial class SearchBrokerControl : SearchBoxControl
    {
        /// <summary>Raised when the box is left empty, before DefaultBrokerInfo is shown.</summary>
        public event Action SetContentEmpty;

        /// <summary>The broker shown when the box is left empty.</summary>
        public BrokerInfoPo DefaultBrokerInfo { get; set; }

        /// <summary>The broker last taken from the list.</summary>
        public BrokerInfoPo SelectValuet { get; set; }

        public SearchBrokerControl()
        {
            InitializeComponent();
            Join(tbBroker, tbBrokerPop, dgBrokerResult);
        }

        protected override void OnTyped(string key)
        {
            DataTable dt = string.IsNullOrEmpty(key) ? new DataTable() : CRMDataHandler.Instance.SearchBillBroker(key, 10);
            ShowResult(dt.DefaultView, dt.Rows.Count);
            DataTable byName = string.IsNullOrEmpty(key) ? new DataTable() : CRMDataHandler.Instance.SearchBillBrokerByName(key);
            SetEntryKeepingText(byName.Rows.Count > 0 ? CRMService.Instance.GetBrokerInfoById(byName.Rows[0]["Idb_key"].ToString()) : null);
        }

        protected override void OnPicked(object row)
        {
            SelectValuet = CRMService.Instance.GetBrokerInfoById(((DataRowView)row)["Idb_key"].ToString());
            DataContext = SelectValuet;
        }

        private void tbBroker_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(tbBroker.Text))
            {
                SetContentEmpty?.Invoke();
                DataContext = DefaultBrokerInfo;
            }
        }
    }
}
