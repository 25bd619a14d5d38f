using RALMETEC.Bill.Plugin.CRM;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Common.CRM;
using System;
using System.Data;

namespace RALMETEC.Bill.Plugin.BillDCS.BillUserControl
{
    /// <summary>
    /// Institution box: typing lists the CRM institutions that match; taking one makes it the
    /// DataContext (a CrmInst) and raises SelectItemChanged. Typing over a taken institution
    /// drops it and raises SelectItemChanged with null.
    /// </summary>
    public partial class ComboxInputControl : SearchBoxControl
    {
        public event Action<CrmInst> SelectItemChanged;

        public ComboxInputControl()
        {
            InitializeComponent();
            Join(tbInst, instPop, dgInstResult);
        }

        protected override void OnTyped(string key)
        {
            if (DataContext != null)
            {
                SetEntryKeepingText(null);
                SelectItemChanged?.Invoke(null);
            }
            DataTable dt = string.IsNullOrEmpty(key) ? new DataTable() : CRMDataHandler.Instance.SearchBillInst(key);
            ShowResult(dt.DefaultView, dt.Rows.Count);
        }

        protected override void OnPicked(object row)
        {
            CrmInst inst = CRMService.Instance.GetInstBykey(((DataRowView)row)["idbkey"].ToString());
            DataContext = inst;
            SelectItemChanged?.Invoke(inst);
        }
    }
}
