/*
 * Manual order form: the opener sets GoodsPo, VolumeList, IsGVN and IsFwd, then calls Init, which
 * builds the title and one row per quote and sizes the control. btnOrder_Click turns the selected
 * quote and typed quantity into one OrderDetailPo, sends it with PlaceOrder off the UI thread, and
 * closes the host window on success or shows the reply message.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.UI.Manual
{
    /// <summary>
    /// 手动下单：列出点过价的报价，选一条、填数量后下单；IsGVN 为点 bid(出给)，IsFwd 为远期
    /// </summary>
    public partial class ManualUI : UserControl
    {
        public List<GoodsVolumeVo> VolumeList { get; set; }
        public GoodsPo GoodsPo { get; set; }
        public bool IsGVN { get; set; }
        public bool IsFwd { get; set; }

        public ManualUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 填入券与报价，并按报价条数定大小(打开者按此设窗口大小)
        /// </summary>
        public void Init()
        {
            tbTitle.Text = GoodsPo.GoodsCode + " " + GoodsPo.GoodsShortname + "  " + (IsGVN ? "GVN" : "TKN") + "  " + (IsFwd ? "远期" : "现券");
            var rows = new List<string>();
            foreach (GoodsVolumeVo vo in VolumeList)
            {
                rows.Add(vo.price + "  " + vo.SettlementDisplay);
            }
            lbVolume.ItemsSource = rows;
            // Row i is VolumeList[i], which btnOrder_Click relies on when it reads the selected
            // quote.
            lbVolume.SelectedIndex = 0;
            Width = 380;
            // Height is a 170 base plus 22 per quote: three quotes give 170 + 66 = 236.
            Height = 170 + 22 * rows.Count;
        }

        private async void btnOrder_Click(object sender, RoutedEventArgs e)
        {
            decimal qty;
            // decimal.TryParse uses the current culture, so accepted separators follow it.
            if (lbVolume.SelectedIndex < 0 || !decimal.TryParse(tbQty.Text, out qty))
            {
                tbMsg.Text = "请选择报价并填写数量";
                return;
            }
            GoodsVolumeVo vo = VolumeList[lbVolume.SelectedIndex];
            var order = new OrderDetailPo
            {
                goodsCode = GoodsPo.GoodsCode,
                goodsShortName = GoodsPo.GoodsShortname,
                goodstype = GoodsPo.Goodstype,
                goodsSubType = GoodsPo.Subtype,
                price = vo.price,
                qty = qty,
                IsGVN = IsGVN,
                settlementType = vo.SettlementDisplay,
                settlementtype2 = vo.SettlementDisplay,
                brokerIdA = LocalEnv.UserInfo.UserId,
                brokerNameA = LocalEnv.UserInfo.FullName
            };
            var request = new PlaceOrderRequestPo { execOrders = new List<OrderDetailPo> { order } };
            // Task.Run keeps the blocking request off the UI thread; the await resumes on the UI
            // thread, so tbMsg and Close are touched there.
            var reply = await Task.Run(() => BrokerCEDAServer.Instance.PlaceOrder(request));
            if (reply != null && reply.IsSuccess())
            {
                Window.GetWindow(this)?.Close();
            }
            else
            {
                tbMsg.Text = reply == null ? "服务无响应" : reply.Msg;
            }
        }
    }
}
