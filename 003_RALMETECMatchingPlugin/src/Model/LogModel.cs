/*
 * One change record of a confirmation as the service returns it, with the action code, both sides'
 * banks, the bridge bank and the time. Only Rember goes through the base Set; every other member
 * is a plain property filled from the reply.
 */
using RALMETEC.Matching.Plugin.ViewModel;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 确认单的一条修改记录
    /// </summary>
    public class LogModel : BaseViewModel
    {
        public string id { get; set; }
        /// <summary>
        /// 操作，见 ActionEnum
        /// </summary>
        public string action { get; set; }
        public decimal qty { get; set; }
        public string ofrbankcode { get; set; }
        public string bidbankcode { get; set; }
        /// <summary>
        /// Join 的桥行
        /// </summary>
        public string bridgebankcode { get; set; }
        public string closeby { get; set; }
        public string updatetime { get; set; }

        private string rember;
        /// <summary>
        /// 修改说明（显示后才填写）
        /// </summary>
        public string Rember
        {
            get { return rember; }
            set { Set(() => Rember, ref rember, value); }
        }
    }
}
