/*
 * One order in a session: bank, side, status and quantity, plus command slots for checking it on
 * the Ofr or Bid side.
 */
using System.Windows.Input;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 订单：side 0 Ofr（资产） 1 Bid（资金）
    /// </summary>
    public class Sessionorder
    {
        public string id { get; set; }
        public string bankcode { get; set; }
        public string side { get; set; }
        public string status { get; set; }
        public decimal qty { get; set; }
        public ICommand OfrIsCheckedCommand { get; set; }
        public ICommand BidIsCheckedCommand { get; set; }
    }
}
