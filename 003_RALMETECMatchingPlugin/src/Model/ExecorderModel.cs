/*
 * A confirmation in wire form. It carries the product, tenor, price, quantity and update time,
 * plus each side's bank, agent and bridge codes. It also has a check flag set through the base Set
 * and command slots for the row's edit and log actions.
 */
using RALMETEC.Matching.Plugin.ViewModel;
using System.Windows.Input;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 确认单
    /// </summary>
    public class ExecorderModel : BaseViewModel
    {
        public string id { get; set; }
        public string goodscode { get; set; }
        public string tenor { get; set; }
        public decimal price { get; set; }
        public decimal qty { get; set; }
        public string ofrbankcode { get; set; }
        public string bidbankcode { get; set; }
        public string ofrbankagentcode { get; set; }
        public string bidbankagentcode { get; set; }
        /// <summary>
        /// Ofr 方桥行
        /// </summary>
        public string ofrbridge { get; set; }
        /// <summary>
        /// Bid side counterpart of ofrbridge.
        /// </summary>
        public string bidbridge { get; set; }
        /// <summary>
        /// 同一桥接链的确认单共用
        /// </summary>
        public string bridgecode { get; set; }
        public string updatetime { get; set; }

        private bool ischeck;
        public bool Ischeck
        {
            get { return ischeck; }
            set { Set(() => Ischeck, ref ischeck, value); }
        }

        public ICommand EditSessionCommand { get; set; }
        public ICommand LogsCommand { get; set; }
    }
}
