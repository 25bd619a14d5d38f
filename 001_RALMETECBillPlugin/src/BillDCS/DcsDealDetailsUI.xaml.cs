using System.Windows;

namespace RALMETEC.Bill.Plugin.BillDCS
{
    /// <summary>
    /// DCS 成交明细: shows the progress of a deal list import that DcsDataHelper reports to it.
    /// </summary>
    public partial class DcsDealDetailsUI : Window
    {
        public DcsDealDetailsUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// kind 2 sets the number of rows to read, kind 1 the rows read so far.
        /// </summary>
        public void Instance_ProgressBarChanged(int kind, int value)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (kind == 2)
                {
                    pbImport.Maximum = value;
                    pbImport.Value = 0;
                }
                else if (kind == 1)
                {
                    pbImport.Value = value;
                }
            });
        }
    }
}
