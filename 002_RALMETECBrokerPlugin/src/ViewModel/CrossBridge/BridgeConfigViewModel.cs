/*
 * Drives the cross-bridge settings grid, in which each row pairs an institution with a trader and
 * holds an order quota and a blacklist. The constructor starts loading rows from the server and
 * fills in missing pinyin on the user's bridges. When the rows arrive they are converted to view
 * models and padded to five rows on the UI thread. GetPopDataList offers bridges that no other row
 * has already taken. UpdateData turns the filled rows back into models, with priority set by row
 * position, and sends them to the server. BridgeConfigInfoViewModel is one grid row and keeps its
 * blacklist label in sync with its collection.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.CrossBridge;
using RALMETEC.Broker.Plugin.UI.BridgeDesign;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Common.CRM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
namespace RALMETEC.Broker.Plugin.ViewModel.CrossBridge
{
    //跨桥功能设置界面VM
    public class BridgeConfigViewModel
    {
        private FrameworkElement loadingUI;
        public ObservableCollection<BridgeConfigInfoViewModel> BridgeConfigInfos { get; set; } = new ObservableCollection<BridgeConfigInfoViewModel>();


        public BridgeConfigViewModel(FrameworkElement loadingUI)
        {
            this.loadingUI = loadingUI;
            // QueryData is not awaited. It runs up to its first await, and the rows are filled in
            // later on the dispatcher.
            QueryData();
            foreach (var b in UserBridgeHandler.Instance.Bridges)
            {
                // Bridges without trader pinyin get all four pinyin fields from CRM, because
                // GetPopDataList calls IndexOf on each of them.
                if (string.IsNullOrEmpty(b.TraderPinYin))
                {
                    var inst = RALMETEC.Common.CRM.CRMDataHandler.Instance.GetInstByIdbKey(b.bankId);
                    b.PinYin = inst.PinYin;
                    b.PinYinFull = inst.PinYinFull;
                    var trader = CRM.CRMService.Instance.GetContactByIdbKey(b.bankAgentId);
                    b.TraderPinYin = trader.PinYin;
                    b.TraderPinYinFull = trader.PinYinFull;
                }
            }
        }
        //获取弹出数据
        public List<InsTraderPopModel> GetPopDataList(BridgeConfigInfoViewModel currentModel, string key)  //key为搜索使用的搜索条件
        {
            // currentModel is the row being edited. Its own selection is still offered, but
            // bridges chosen by other rows are not.
            List<UserBridge> userBridges = UserBridgeHandler.Instance.Bridges;
            List<InsTraderPopModel> result = new List<InsTraderPopModel>();
            if (userBridges.Count > 0)
            {
                foreach (var uBridge in userBridges)
                {
                    bool tag = false;
                        foreach (var b in BridgeConfigInfos)
                        {
                            // A bridge counts as taken when another row has the same bank id and
                            // bank agent id.
                            if (b != currentModel && b.InsTraderPopModelData.Item1Id == uBridge.bankId && b.InsTraderPopModelData.Item2Id == uBridge.bankAgentId)
                            {
                                tag = true;
                                break;
                            }
                        }
                    if (!tag)
                    {
                        // An empty key lists every free bridge. Name matching is case-sensitive,
                        // while the four pinyin fields are compared with case ignored.
                        if (string.IsNullOrEmpty(key) || !string.IsNullOrEmpty(key) && (uBridge.bankName.Contains(key) || uBridge.bankAgentName.Contains(key) || uBridge.PinYin.IndexOf(key,StringComparison.CurrentCultureIgnoreCase) >= 0 || uBridge.PinYinFull.IndexOf(key, StringComparison.CurrentCultureIgnoreCase) >= 0 || uBridge.TraderPinYin.IndexOf(key, StringComparison.CurrentCultureIgnoreCase) >= 0 || uBridge.TraderPinYinFull.IndexOf(key, StringComparison.CurrentCultureIgnoreCase) >= 0))
                        {
                            // The institution name uses the short name when it is present and the
                            // full bank name otherwise.
                            result.Add(new InsTraderPopModel() { PopShow = uBridge.InstTraderShow ?? "", Item1Id = uBridge.bankId, Item2Id = uBridge.bankAgentId, Item1Name = string.IsNullOrEmpty(uBridge.bankShortName) ? uBridge.bankName : uBridge.bankShortName, Item2Name = uBridge.bankAgentName });
                        }
                    }
                }
            }
            return result;
        }
        //查询数据
        private async Task QueryData()
        {
            loadingUI.Visibility = Visibility.Visible;
            var response = await BrokerCEDAServer.Instance.QueryBridgeConfig();
            // Runs the collection updates on the thread that owns loadingUI, because the rows are
            // bound to the UI.
            loadingUI.Dispatcher.Invoke(() =>
            {
                ConvertToViewModel(response);
                // Padding happens after conversion, so fewer than five loaded rows are topped up
                // with blank rows.
                AddDefaultInfo();
                loadingUI.Visibility = Visibility.Collapsed;
            });
        }
        //更新数据
        public async Task UpdateData()
        {
            var list = ConvertToModel();
            await BrokerCEDAServer.Instance.UpdateBridgeConfig(list);
        }

        private List<BridgeConfigInfo> ConvertToModel()
        {
            List<BridgeConfigInfo> result = new List<BridgeConfigInfo>();
            for (var index = 0; index < BridgeConfigInfos.Count; index++)
            {
                var info = BridgeConfigInfos[index];
                // Rows missing an institution id, a trader id or a quota are skipped. Blank
                // placeholder rows from AddOneRow are therefore never sent.
                if (!string.IsNullOrEmpty(info.InsTraderPopModelData.Item1Id) && !string.IsNullOrEmpty(info.InsTraderPopModelData.Item2Id) && !string.IsNullOrWhiteSpace(info.LimitCountShow))
                {
                    BridgeConfigInfo bridgeConfigInfo = new BridgeConfigInfo()
                    {
                        InstId = info.InsTraderPopModelData.Item1Id,
                        InstTraderId = info.InsTraderPopModelData.Item2Id,
                        InstName = info.InsTraderPopModelData.Item1Name,
                        InstTraderName = info.InsTraderPopModelData.Item2Name,
                        BridgeOrderQuota = int.Parse(info.LimitCountShow),
                        Priority = index + 1,
                        InstBlackListSettingList = new List<BlackListInstitution>(info.Blacklist)
                    };
                    result.Add(bridgeConfigInfo);
                }
            }
            return result;
        }
        //从Model转化为ViewModel
        private void ConvertToViewModel(List<BridgeConfigInfo> bridgeConfigInfos)
        {
            // A null response leaves the current rows in place. Otherwise they are replaced.
            if (bridgeConfigInfos != null)
            {
                BridgeConfigInfos.Clear();
                foreach (var info in bridgeConfigInfos)
                {
                    BridgeConfigInfoViewModel viewModel = new BridgeConfigInfoViewModel() { BlacklistShow = info.InstBlackListSettingList.Count.ToString(), InsTraderShow = $"{info.InstName}({info.InstTraderName})", LimitCountShow = info.BridgeOrderQuota.ToString(), PriorityShow = info.Priority.ToString(), TradeKey = info.InstTraderId };
                    // Each add raises CollectionChanged, which overwrites BlacklistShow with the
                    // running count. The value set in the initializer above is therefore replaced.
                    info.InstBlackListSettingList.ForEach(x => viewModel.Blacklist.Add(x));
                    viewModel.InsTraderPopModelData.Item1Id = info.InstId;
                    viewModel.InsTraderPopModelData.Item1Name = info.InstName;
                    viewModel.InsTraderPopModelData.Item2Id = info.InstTraderId;
                    viewModel.InsTraderPopModelData.Item2Name = info.InstTraderName;
                    BridgeConfigInfos.Add(viewModel);
                }
            }
        }

        private void AddDefaultInfo()
        {
            // Pads the grid to at least five rows.
            while (BridgeConfigInfos.Count < 5)
            {
                AddOneRow();
            }
        }

        public void AddOneRow()
        {
            // Caps the grid at 20 rows, and calls past that do nothing. The new row's priority is
            // its 1-based position at insert time.
            if (BridgeConfigInfos.Count < 20)
            {
                // The single-space placeholders count as blank, so ConvertToModel skips these rows
                // until they are filled.
                BridgeConfigInfos.Add(new BridgeConfigInfoViewModel() { PriorityShow = (BridgeConfigInfos.Count + 1).ToString(), InsTraderShow = " ", LimitCountShow = " ", BlacklistShow = string.Empty });
            }
        }

        public void RemoveOneRow(BridgeConfigInfoViewModel item)
        {
            // Removing the last row puts a fresh blank row in its place, so the grid never ends up
            // empty. Priorities are not renumbered here.
            if (BridgeConfigInfos.Count > 1)
            {
                BridgeConfigInfos.Remove(item);
            }
            else
            {
                BridgeConfigInfos.Remove(item);
                AddOneRow();
            }
        }
        //重置优先级
        public void ResetPriority()
        {
            // Renumbers PriorityShow as 1..n in the current row order.
            for (var i = 0; i < BridgeConfigInfos.Count; i++)
            {
                BridgeConfigInfos[i].PriorityShow = (i + 1).ToString();
            }
        }
    }
    //跨桥设置列表中一列的VM
    public class BridgeConfigInfoViewModel : BaseViewModel
    {
        public ObservableCollection<BlackListInstitution> Blacklist { get; set; } = new ObservableCollection<BlackListInstitution>();
        public BridgeConfigInfoViewModel()
        {
            // Keeps the blacklist label equal to the entry count whenever the collection changes.
            this.Blacklist.CollectionChanged += (a, b) =>
            {
                this.BlacklistShow = this.Blacklist.Count.ToString();
            };
        }
        /// <summary>
        /// 根据此搜索这一行的机构
        /// </summary>
        public string InsKey { get; set; }

        /// <summary>
        /// 根据此搜索这一行的交易员
        /// </summary>
        public string TradeKey { get; set; }

        public InsTraderPopModel InsTraderPopModelData { get; set; } = new InsTraderPopModel();

        private string priorityShow;
        public string PriorityShow
        {
            get => priorityShow;
            set
            {
                priorityShow = value;
                OnPropertyChanged(nameof(PriorityShow));
            }
        }

        public string InsTraderShow
        {
            // The caption is stored in InsTraderPopModelData.PopShow, so it stays together with
            // the selected ids.
            get => this.InsTraderPopModelData.PopShow;
            set
            {
                // Null or empty input becomes a single space.
                var v = string.IsNullOrEmpty(value) ? " " : value;
                this.InsTraderPopModelData.PopShow = v;
                OnPropertyChanged(nameof(InsTraderShow));
            }
        }
        //限制金额
        private string limitCountShow;
        public string LimitCountShow
        {
            get => limitCountShow;
            set
            {
                // Input that is not an integer is dropped and the old value stays. For example,
                // "12a" is ignored, while "" or "15" is accepted.
                if ((string.IsNullOrWhiteSpace(value) || int.TryParse(value, out var _)))
                {
                    SetProperty(ref limitCountShow, value);
                }
            }
        }

        //黑名单
        private string blacklistShow;
        public string BlacklistShow
        {

            get => blacklistShow;
            set
            {
                // An empty value or a count of zero shows the 添加 label instead of a number.
                if (string.IsNullOrEmpty(value) || value == "0")
                {
                    blacklistShow = "添加";
                }
                else
                {
                    blacklistShow = value;
                }
                OnPropertyChanged(nameof(BlacklistShow));
            }
        }

        
    }


}
