/*
 * One session's group of confirmations in the date-query reply, with its time range, a hint
 * visibility, a check flag and a check-all command slot.
 */
using RALMETEC.Matching.Plugin.ViewModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 一个 Session 的确认单
    /// </summary>
    public class SessionExeOrderModel : BaseViewModel
    {
        public string sessionName { get; set; }
        public string sessionfromtime { get; set; }
        public string sessiontotime { get; set; }
        public List<ExecorderModel> execordersList { get; set; }

        public string Thebidtime { get; set; }
        /// <summary>
        /// 无确认单提示的 Visibility；类型为 object，报文模型里不含 WPF 类型
        /// </summary>
        public object VisibilityHint { get; set; }

        /// <summary>
        /// IsCheck is the only member here set through the base Set.
        /// </summary>
        private bool isCheck;
        public bool IsCheck
        {
            get { return isCheck; }
            set { Set(() => IsCheck, ref isCheck, value); }
        }

        public ICommand CheckAllDetailCommand { get; set; }
    }
}
