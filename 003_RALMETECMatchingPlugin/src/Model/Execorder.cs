/*
 * A matched trade between an Ofr bank and a Bid bank, with quantity and status. It also has a
 * check flag set through the base Set, plus command slots for the row's check and delete actions.
 */
using RALMETEC.Matching.Plugin.ViewModel;
using System.Windows.Input;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 成交（一对配对的 Ofr 和 Bid）
    /// </summary>
    public class Execorder : BaseViewModel
    {
        public string id { get; set; }
        public string status { get; set; }
        public string ofrbankcode { get; set; }
        public string bidbankcode { get; set; }
        public decimal qty { get; set; }

        private bool isCheck;
        public bool IsCheck
        {
            get { return isCheck; }
            set { Set(() => IsCheck, ref isCheck, value); }
        }

        public ICommand ExecordersCheckedCommand { get; set; }
        public ICommand DelMatchingCommand { get; set; }
    }
}
