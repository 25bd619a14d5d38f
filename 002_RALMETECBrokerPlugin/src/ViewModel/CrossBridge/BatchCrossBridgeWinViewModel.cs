/*
 * Drives a window that lists the batch bridge-adding results per bridge and lets the user confirm
 * selected orders. Each pass, from either the last-run query or a new run, goes through
 * MatchOrderInfo, which builds the order text and fills modelDic, and then ConvertToViewModel,
 * which rebuilds BridgeInfos and orderDic. The bridge index in orderDic and checkAllCache is a
 * model's position in that result list. Switching bridges copies the stored rows into
 * BridgeOrderInfos, so ticks on rows survive. On confirm, unticked rows are removed from the
 * models in modelDic, the rest are sent to the server, and the results are queried again.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.CrossBridge;
using RALMETEC.Broker.Plugin.Model.DesignModel;
using RALMETEC.Broker.Plugin.UI.BridgeDesign;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace RALMETEC.Broker.Plugin.ViewModel.CrossBridge
{
    /// <summary>
    /// 一键过桥UI
    /// </summary>
    public class BatchCrossBridgeWinViewModel : BaseViewModel
    {
        /// <summary>
        /// One entry per result model, in server order; an entry's position here is the bridge
        /// index used by orderDic, checkAllCache and lsBridge.SelectedIndex.
        /// </summary>
        public ObservableCollection<BridgeInfoViewModel> BridgeInfos { get; set; } = new ObservableCollection<BridgeInfoViewModel>();
        /// <summary>
        /// Rows of the bridge currently shown; they are the same view-model instances stored in
        /// orderDic, so a tick set here is kept when the user switches bridges.
        /// </summary>
        public ObservableCollection<BridgeOrderInfoViewModel> BridgeOrderInfos { get; set; } = new ObservableCollection<BridgeOrderInfoViewModel>();

        /// <summary>
        /// Backing field for BatchCount, which is set in ConvertToViewModel as the pending order
        /// total followed by "笔".
        /// </summary>
        private string batchCount = string.Empty;

        /// <summary>
        /// key选中桥index，value订单
        /// </summary>
        private Dictionary<int, ObservableCollection<BridgeOrderInfoViewModel>> orderDic = new Dictionary<int, ObservableCollection<BridgeOrderInfoViewModel>>();

        /// <summary>
        /// key机构Id+交易员Id，value结果列表
        /// </summary>
        private Dictionary<string, BatchCrossBridgeModel> modelDic = new Dictionary<string, BatchCrossBridgeModel>();

        /// <summary>
        /// key结果列表index，value全选checkbox
        /// </summary>
        public Dictionary<int, bool> checkAllCache = new Dictionary<int, bool>();

        /// <summary>
        /// Maps "instId_remainTime" to a fee text such as "5厘"; only matches found by GetBirdgeFee
        /// are stored.
        /// </summary>
        public Dictionary<string, string> bridgeFeeCache = new Dictionary<string, string>();
        /// <summary>
        /// Full fee-setting list per institution Id, filled by the first QueryProxyFee call for
        /// that institution, so later lookups for other terms skip the server.
        /// </summary>
        public Dictionary<string, List<FeeSettingInfo>> feeInstCache = new Dictionary<string, List<FeeSettingInfo>>();

        /// <summary>
        /// Shown while a server call runs and collapsed when the results have been applied.
        /// </summary>
        private FrameworkElement loadingUI;
        /// <summary>
        /// Supplies the Dispatcher for UI-thread updates and the lsBridge list whose SelectedIndex
        /// follows the bridge index.
        /// </summary>
        private BatchCrossBridgeWin mainWindow;

        /// <summary>
        /// Starts loading the last run's results; the Task from InitData is not awaited, so the
        /// collections fill in after the constructor has returned.
        /// </summary>
        public BatchCrossBridgeWinViewModel(BatchCrossBridgeWin window, FrameworkElement loadingUI)
        {
            mainWindow = window;
            this.loadingUI = loadingUI;

            // A dialog is created up front so that warn is never null before the first result;
            // Warn_Closed clears the field once any subscribed dialog closes.
            warn = new Frame.UI.SysWarnGUI();
            warn.Closed += Warn_Closed;

            InitData();
        }


        private Frame.UI.SysWarnGUI warn;
        /// <summary>
        /// Setting the field to null makes the next message skip calling Close on a window that is
        /// already closed.
        /// </summary>
        private void Warn_Closed(object sender, EventArgs e)
        {
            warn = null;
        }

        /// <summary>
        /// 上次过桥结果
        /// </summary>
        public async Task InitData()
        {
            //初始查询上次运行结果
            await QueryLastRunResult();
        }

        /// <summary>
        /// 查询过桥结果
        /// </summary>
        /// <param name="bridgeIndex">选中桥的索引</param>
        private async Task QueryLastRunResult(int bridgeIndex = -1)
        {
            // Collects the server results in a mutable list so that MatchOrderInfo can fill each
            // model's BridgeOrderInfo and prune its ProcessDetails in place.
            List<BatchCrossBridgeModel> model = new List<BatchCrossBridgeModel>();

            // The loading overlay stays visible from here until the dispatcher block below has
            // rebuilt the lists.
            loadingUI.Visibility = Visibility.Visible;
            //查询订单
            var orderResult = await BrokerCEDAServer.Instance.QueryBatchCrossBridgeOrders();
            model.AddRange(orderResult);

           

            // 匹配订单信息
            MatchOrderInfo(model);

            //处理展示
            mainWindow.Dispatcher.Invoke(() =>
            {
                // ConvertToViewModel already loads bridge 0's rows, and NavigateOrderBirdge then
                // clears them and loads the requested bridge, so bridgeIndex decides what ends up
                // on screen.
                ConvertToViewModel(model);

                //导航过桥订单
                NavigateOrderBirdge(bridgeIndex);

                loadingUI.Visibility = Visibility.Collapsed;
            });
        }

        /// <summary>
        /// 跳转指定桥
        /// </summary>
        /// <param name="bridgeIndex">桥索引</param>
        private void NavigateOrderBirdge(int bridgeIndex = -1)
        {
            // Cleared first so that the rows of exactly one bridge are shown.
            BridgeOrderInfos.Clear();
            // A known index shows that bridge's rows and selects it in the list.
            if (orderDic.TryGetValue(bridgeIndex, out var orderVms))
            {
                foreach (var orderVm in orderVms)
                {
                    BridgeOrderInfos.Add(orderVm);
                }
                mainWindow.lsBridge.SelectedIndex = bridgeIndex;
            }
            else if (bridgeIndex == -1) //默认跳转到第一条有数据的桥
            {
                // With -1, the loop walks orderDic in the order ConvertToViewModel inserted it,
                // which is ascending bridge index, and stops at the first bridge that has rows.
                foreach (var item in orderDic)
                {
                    if (item.Value.Count > 0)
                    {
                        foreach (var orderVm in item.Value)
                        {
                            BridgeOrderInfos.Add(orderVm);
                        }

                        mainWindow.lsBridge.SelectedIndex = item.Key;
                        break;
                    }
                }
                // If no bridge had rows but orderDic is not empty, the list selection falls back
                // to the first bridge.
                if (BridgeOrderInfos.Count == 0 && orderDic.Count > 0)  //如果桥数组都为空，则跳转到第一个
                {
                    mainWindow.lsBridge.SelectedIndex = 0;
                }
            }
            else
            {
                // An index with no stored rows is still selected in the list, with the order grid
                // left empty.
                mainWindow.lsBridge.SelectedIndex = bridgeIndex;
            }
        }

        /// <summary>
        /// Looks up the order behind each exec Id in processDetail and returns the pairs sorted by
        /// the order's createTime, so later entries are added in trade time order. An exec Id whose
        /// order cannot be found keeps a null value. Null or empty input gives an empty dictionary.
        /// </summary>
        private Dictionary<string, OrderPo> GetBridExecOrders(Dictionary<string, BridgeOrderModel> processDetail)
        {
            Dictionary<string, OrderPo> executeOrderDic = new Dictionary<string, OrderPo>();

            if (processDetail != null && processDetail.Count > 0)
            {
                Dictionary<string, OrderPo> orginOrderDic = new Dictionary<string, OrderPo>();
                foreach (var execOrderId in processDetail)
                {
                    // The key stays the exec Id while the lookup uses the order Id, because one
                    // order can hold several exec records and MatchOrderInfo later picks the exec
                    // record by this key.
                    orginOrderDic[execOrderId.Key] = OrderHandler.Instance.GetOrderByIdWithoutCopy(execOrderId.Value.OrderId);
                }

                //按成交时间排序
                var sortedOrderDic = orginOrderDic.OrderBy(x => x.Value?.createTime);
                // Entries are copied into a new dictionary in sorted order so that enumerating it
                // in MatchOrderInfo follows trade time.
                foreach (var item in sortedOrderDic)
                {
                    executeOrderDic[item.Key] = item.Value;
                }
            }

            return executeOrderDic;
        }



        /// <summary>
        /// 匹配订单信息
        /// </summary>
        /// <param name="model"></param>
        private void MatchOrderInfo(List<BatchCrossBridgeModel> model)
        {
            // Rebuilt on every pass; ConvertToModels and GetSeletedBridgeOrder reach entries by
            // position, so the insertion order here has to match the order of the model list.
            modelDic.Clear();

            foreach (var bcModel in model)
            {
                // 关联
                int orderSeq = 0;
                //验证订单是否存在
                List<string> notexitsExecOrderIds = new List<string>();

                // For example, exec Ids added as B, A with A traded earlier come back as A, B and
                // get display numbers 1 and 2.
                var processDict = GetBridExecOrders(bcModel.ProcessDetails); //根据时间排序

                foreach (var item in processDict)
                {
                    if (item.Value != null)
                    {
                        // An order that exists but has no exec record with this Id adds no row and
                        // is not removed from ProcessDetails.
                        var execOrder = item.Value.execOrders.FirstOrDefault(x => x.execId == item.Key);
                        if (execOrder != null)
                        {
                            // 显示到加桥序列，递增，不按撮合内码排序，按成交时间排序，展开设计器一样效果
                            orderSeq = orderSeq + 1;

                            // OrderSeq keeps the exec record's own seq, while orderSeq, the
                            // 1-based position by trade time, is only written into the order text.
                            CrossBridgeOrderInfo info = new CrossBridgeOrderInfo
                            {
                                BrokerAName = execOrder.brokerNameA.IsChinese(),
                                BrokerBName = execOrder.brokerNameB.IsChinese(),
                                OrderId = bcModel.ProcessDetails[item.Key].OrderId,
                                OrderSeq = (int)execOrder.seq,
                                ExecuteOrderId = item.Key,
                                OrderText = GetOrderText(bcModel, execOrder, orderSeq, bcModel.ProcessDetails[item.Key]),
                            };
                            // Rows are appended, not replaced; ConvertToModels clears this list
                            // before confirming.
                            bcModel.BridgeOrderInfo.Add(info);
                        }
                    }
                    else
                    {
                        // Collected rather than removed at once, because ProcessDetails is still
                        // read by key for the log line below and for later items.
                        notexitsExecOrderIds.Add(item.Key);
                        LogHelper.Info("找不到订单, Id=" + bcModel.ProcessDetails[item.Key].OrderId + "; execId=" + item.Key);
                    }
                }

                //移除不存在的订单
                foreach (var notexits in notexitsExecOrderIds)
                {
                    // After this, ProcessDetails holds only exec Ids whose order was found, and
                    // that count feeds the pending total in ConvertToViewModel.
                    bcModel.ProcessDetails.Remove(notexits);
                }
                // The key is the institution Id followed directly by the trader Id; a later model
                // with the same pair replaces the earlier one.
                modelDic[bcModel.InstId + bcModel.InstTraderId] = bcModel;
            }
        }

        /// <summary>
        /// Builds the display text for one exec record by filling a copy of it with the bridge's
        /// send-to, channel and the per-order fees from bridgeOrderModel, then formatting it with
        /// BridgeHelper. The copy keeps the cached exec record unchanged. showSeq becomes
        /// bridgeSeq, the position in trade time order.
        /// </summary>
        private string GetOrderText(BatchCrossBridgeModel bcModel, OrderDetailPo orderDetailPo, int showSeq, BridgeOrderModel bridgeOrderModel)
        {
            var userBridge = UserBridgeHandler.Instance.GetBridgeById(bcModel.InstId, bcModel.InstTraderId);
            // When the bridge is missing, an empty bridge with blank bank fields stands in so the
            // text can still be built; the missing bridge is logged by the exec seq and
            // "InstName(TraderName)".
            if (userBridge == null)
            {
                //兼容桥被删除情况，让设计器也能回显
                userBridge = new UserBridge { bankAgentId = string.Empty, bankId = string.Empty };
                var instName = bcModel.InstName + "(" + bcModel.InstTraderName + ")";
                LogHelper.Info($"订单 {orderDetailPo.seq} 找不到桥 {instName}");
            }
            // Changes below go only to this copy.
            var orderCopy = orderDetailPo.CopyToEx();
            orderCopy.bridgeSeq = showSeq;
            //订单展示的桥费用需要根据 桥 + 订单信息确认
            var bridgeChannel = GetBridgeChannel(orderDetailPo.goodsCode, userBridge.channel);
            orderCopy.bridgefee = bridgeOrderModel.OfrProxyFee;
            orderCopy.bridgefee2 = bridgeOrderModel.BidProxyFee;
            // Both directions start at 2 here.
            orderCopy.bridgeOrder = new bridgeOrder { ofrDir = 2, bidDir = 2 }; //用于初始方向
            orderCopy.bridgesendto = userBridge.sendto;
            orderCopy.bridgesendto2 = userBridge.sendto;
            orderCopy.bridgechannel = bridgeChannel;
            orderCopy.bridgechannel2 = bridgeChannel;
            // OldOrderTxt is ShowSeq, two spaces, then the text CreateBridgeTxt builds with "B,O";
            // GetBridgeTxt takes it as its third argument to produce the final text.
            orderCopy.OldOrderTxt = $"{orderCopy.ShowSeq}  {BridgeHelper.CreateBridgeTxt(orderCopy, "B,O", userBridge)}";
            orderCopy.OrderTxt = BridgeHelper.GetBridgeTxt(orderCopy, userBridge, orderCopy.OldOrderTxt);
            return orderCopy.OrderTxt;
        }

        /// <summary>
        /// Chooses the channel from the bond code suffix and otherwise keeps the bridge's channel:
        /// "600000.SH" gives "6", "000001.SZ" gives "8", and a blank or other code returns
        /// birdgeChannel unchanged.
        /// </summary>
        private static string GetBridgeChannel(string bondId, string birdgeChannel)
        {
            string targetChann = birdgeChannel; //默认桥基础信息查到的channel
            //不管有没有段，都要根据订单的bondId改
            if (!string.IsNullOrWhiteSpace(bondId))
            {
                if (bondId.EndsWith(".SH"))
                {
                    targetChann = "6";
                }
                if (bondId.EndsWith(".SZ"))
                {
                    targetChann = "8";
                }
            }
            return targetChann;
        }

        /// <summary>
        /// Returns the fee text for an institution and remaining term, or an empty string when
        /// nothing matches, the Id is empty, or the query fails. The first setting whose range
        /// holds the term wins, meaning CompareRemainTime(remain, termStart) is true and
        /// CompareRemainTime(remain, termEnd) is false. For example "6M" against termStart "3M" and
        /// termEnd "1Y": 6 &gt; 3 is true, and M against Y is false, so the fee is used.
        /// </summary>
        private string GetBirdgeFee(string instId, string remianTime)
        {
            string fee = string.Empty;

            var key = instId + "_" + remianTime;

            //从缓存读取
            if (bridgeFeeCache.TryGetValue(key, out var value))
            {
                fee = value;
            }
            else
            {
                //查询机构的费用缓存是否存在
                if (feeInstCache.TryGetValue(instId, out List<FeeSettingInfo> feeList))
                {
                    // A miss here is not cached, so the same key scans the list again on the next
                    // call.
                    foreach (var item in feeList)
                    {
                        //小于剩余时间最大 大于等于剩余时间最小
                        if (CompareRemainTime(remianTime, item.termStart) && !CompareRemainTime(remianTime, item.termEnd))
                        {
                            fee = item.fee + "厘";
                            bridgeFeeCache[key] = fee;
                            break;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(instId))
                {
                    //缓存不存在，查询机构费用接口
                    try
                    {
                        // The fee query is synchronous and runs on the caller's thread.
                        QueryFeeRequestPo request = new QueryFeeRequestPo();
                        request.proxyInstId = instId;
                        FeeSettingReplyPo equestResult = BrokerCEDAServer.Instance.QueryProxyFee(request);
                        if (equestResult != null && equestResult.Data != null && equestResult.Data.Count > 0)
                        {
                            // The list is cached before matching, so even if no setting fits this
                            // term, this institution is not queried again.
                            feeInstCache[instId] = equestResult.Data;

                            foreach (var item in equestResult.Data)
                            {
                                //判断在区间内
                                //小于剩余时间最大 大于等于剩余时间最小
                                if (CompareRemainTime(remianTime, item.termStart) && !CompareRemainTime(remianTime, item.termEnd))
                                {
                                    fee = item.fee + "厘";
                                    bridgeFeeCache[key] = fee;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed query is logged and caches nothing, so the next call for the
                        // institution retries.
                        LogHelper.Error("获取代付费用失败", ex);
                    }
                }
            }
            return fee;
        }

        /// <summary>
        /// Returns whether remainValue is greater than compareValue. Each value is a number
        /// followed by a one-letter unit, D, M or Y. An empty value on either side returns false.
        /// For the same unit the numbers are compared, so "6M" against "3M" is true and "3M"
        /// against "3M" is false.
        /// </summary>
        private bool CompareRemainTime(string remainValue, string compareValue)
        {
            if (string.IsNullOrEmpty(compareValue) || string.IsNullOrEmpty(remainValue))
            {
                return false;
            }

            // The last character is taken as the unit and the rest as the number; a number part
            // that double.Parse cannot read throws.
            char unitCode = remainValue.Last();
            char compareCode = compareValue.Last();

            string tempRemain = remainValue.Substring(0, remainValue.Length - 1);

            string tempCompare = compareValue.Substring(0, compareValue.Length - 1);

            bool result = true;

            //相等单位的情况
            if (unitCode.Equals(compareCode))
            {
                result = (double.Parse(tempRemain) > double.Parse(tempCompare));
            }
            else
            {
                //不相等单位
                if (compareValue == "0")
                {
                    //默认成交时间当天任意隔夜费时间大于0天
                    result = true;
                }
                else
                {
                    // For different units D ranks below M and Y, M ranks below Y only, and Y above
                    // both. So "30D" against "1M" is false and "2Y" against "6M" is true. An
                    // unlisted unit leaves the result true.
                    switch (unitCode)
                    {
                        case 'D':
                            result = false;
                            break;

                        case 'M':
                            //Y是较大单位
                            if (compareCode.Equals('Y'))
                            {
                                result = false;
                            }
                            else
                            {
                                result = true;
                            }
                            break;

                        case 'Y':
                            result = true;
                            break;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// 转到viewmodel
        /// </summary>
        /// <param name="models"></param>
        /// <returns>刷新后的订单总数</returns>
        private int ConvertToViewModel(List<BatchCrossBridgeModel> models)
        {
            // bridgeCount is the position of each model and becomes the bridge index key.
            int bridgeCount = 0;
            int orderCount = 0;

            // All three collections are rebuilt from scratch, so any earlier ticks on rows are
            // dropped.
            BridgeInfos.Clear();
            orderDic.Clear();
            BridgeOrderInfos.Clear();

            foreach (var model in models)
            {
                // Quota shown as used/total, for example "3/10".
                var orderLimit = $"{model.UsedOrderQuota}/{model.BridgeOrderQuota}";

                BridgeInfoViewModel bridgeViewModel = new BridgeInfoViewModel
                {
                    InstitutionId = model.InstId,
                    TraderId = model.InstTraderId,
                    Item1 = model.InstName + "(" + model.InstTraderName + ")",
                    Item2 = orderLimit,
                };

                BridgeInfos.Add(bridgeViewModel);

                if (model.BridgeOrderInfo != null && model.BridgeOrderInfo.Count > 0)
                {
                    ObservableCollection<BridgeOrderInfoViewModel> orderVmList = new ObservableCollection<BridgeOrderInfoViewModel>();

                    foreach (var info in model.BridgeOrderInfo)
                    {
                        orderVmList.Add(new BridgeOrderInfoViewModel
                        {
                            OrderSeq = info.OrderSeq.ToString(),
                            BrokerAName = info.BrokerAName,
                            BrokerBName = info.BrokerBName,
                            OrderText = info.OrderText,
                            ExecOrderId = info.ExecuteOrderId,
                        });
                    }
                    // Only bridges with rows get an entry, so orderDic keys can skip indexes;
                    // lookups by index have to allow a missing key.
                    orderDic[bridgeCount] = orderVmList;
                }
                // Every bridge, with or without rows, starts with its select-all box off.
                checkAllCache[bridgeCount] = false;


                //中间运行结果总数
                orderCount = orderCount + model.ProcessDetails.Count;
                bridgeCount = bridgeCount + 1;
            }



            // Shows bridge 0's rows at once; if bridge 0 has no entry, the grid stays empty until
            // navigation.
            if (orderDic.Count > 0)
            {
                //初始导航到第一个桥
                if (orderDic.TryGetValue(0, out var orderVms))
                {
                    foreach (var orderVm in orderVms)
                    {
                        BridgeOrderInfos.Add(orderVm);
                    }
                }
            }


            BatchCount = $"{orderCount}笔";

            // RunBatchCrossBridge uses this total as the pending count in its result message.
            return orderCount;
        }

        /// <summary>
        /// 回显剩余订单到modelDic
        /// </summary>
        private void ConvertToModels()
        {
            // Works on the rows in orderDic, including rows of bridges not currently shown, so
            // ticks set on any bridge count.
            foreach (var item in orderDic)
            {
                // The bridge index is the model's position, so this reaches the same model only
                // while modelDic holds one entry per model in the order MatchOrderInfo added them.
                var selectModel = modelDic.ElementAt(item.Key);


                List<string> notConfirmItem = new List<string>();

                foreach (var order in item.Value)
                {
                    if (!order.IsSelectedFlag)
                    {
                        notConfirmItem.Add(order.ExecOrderId);
                    }
                }

                // Unticked rows are removed from the model's ProcessDetails, so only ticked exec
                // Ids stay. Models with no rows are not changed here and keep their ProcessDetails
                // as loaded.
                RemoveNotConfirmItem(notConfirmItem, selectModel.Value.ProcessDetails);

                //移除订单展示
                selectModel.Value.BridgeOrderInfo.Clear();
            }
        }


        private void RemoveNotConfirmItem(List<string> notConfirmList, Dictionary<string, BridgeOrderModel> orderIdDic)
        {
            foreach (var item in notConfirmList)
            {
                orderIdDic.Remove(item);
            }
        }

        /// <summary>
        /// 判断全选
        /// </summary>
        /// <returns></returns>
        public bool NeedCheckAll()
        {
            // True when no shown row is unticked, which also covers an empty grid.
            bool allChecked = !BridgeOrderInfos.Any(x => !x.IsSelectedFlag);
            return allChecked;
        }

        /// <summary>
        /// 获取批量加桥数量
        /// </summary>
        public string BatchCount
        {
            get { return batchCount; }
            set { this.SetProperty(ref batchCount, value); }
        }

        /// <summary>
        /// Shows the rows stored for the bridge at index; an index with no stored rows leaves the
        /// grid empty.
        /// </summary>
        public void ChangeBirdgeData(int index)
        {
            BridgeOrderInfos.Clear();
            if (orderDic.TryGetValue(index, out var orderVms))
            {
                foreach (var orderVm in orderVms)
                {
                    BridgeOrderInfos.Add(orderVm);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread because the row flags are bound to the grid. Only the rows
        /// currently shown are changed, and the box state is stored under bridgeIndex.
        /// </summary>
        public void SetAllBridgeOrderIsSelected(int bridgeIndex, bool isSelected)
        {
            mainWindow.Dispatcher.Invoke(() =>
            {
                foreach (var bridgeOrder in BridgeOrderInfos)
                {
                    bridgeOrder.IsSelectedFlag = isSelected;
                }

                checkAllCache[bridgeIndex] = isSelected;
            });
        }

        /// <summary>
        /// 运行
        /// </summary>
        /// <returns></returns>
        public async Task RunBatchCrossBridge()
        {
            // Hidden again at the end in every branch, failures included.
            loadingUI.Visibility = Visibility.Visible;
            //运行
            var result = await BrokerCEDAServer.Instance.RunBatchCrossBridgeOrders();

            // "0000" is success; "8001" and "8005" are handled as busy states below; any other
            // code is only logged.
            if("0000".Equals(result.Code))
            {
                // A null Data is treated as an empty result, which clears both lists.
                var models = result.Data ?? new List<BatchCrossBridgeModel>();

                // 匹配订单信息
                MatchOrderInfo(models);
                var orderCount = ConvertToViewModel(models);

                //运行后加桥数量较少或者为0，所以默认导航到第一个桥
                NavigateOrderBirdge();

                //弹出提示框
                if (warn != null)
                {
                    warn.Close();
                }

                warn = new Frame.UI.SysWarnGUI();
                warn.Closed += Warn_Closed;
                warn.Owner = mainWindow;
                warn.tbTitle.Text = "运行结果";
                // Remaining is executable minus pending; for example 10 executable and 4 pending
                // shows "剩余: 6笔".
                warn.tbMsg.Text = $"可加桥: {result.ExecutableOrderSize}笔, 待确认: {orderCount}笔, 剩余: {result.ExecutableOrderSize - orderCount}笔";
                warn.WindowStartupLocation = warn.Owner.WindowStartupLocation;
                warn.Show();

            }else if ("8001".Equals(result.Code))
            {
                //{"success":false,"message":"其他人正在运行一键过桥","code":"8001","data":null}
                if (warn != null)
                {
                    warn.Close();
                }
                warn = new Frame.UI.SysWarnGUI();
                warn.Closed += Warn_Closed;
                warn.Owner = mainWindow;
                warn.tbTitle.Text = "运行失败";
                warn.tbMsg.Text = $"功能运行中，请稍后";
                warn.WindowStartupLocation = warn.Owner.WindowStartupLocation;
                warn.Show();
                LogHelper.Info("其他人正在运行一键过桥");
            }
            else if ("8005".Equals(result.Code))
            {
                if (warn != null)
                {
                    warn.Close();
                }
                warn = new Frame.UI.SysWarnGUI();
                warn.Closed += Warn_Closed;
                warn.Owner = mainWindow;
                warn.tbTitle.Text = "运行失败";
                warn.tbMsg.Text = $"有桥专员正在进行加桥确认操作，请稍后重试！";
                warn.WindowStartupLocation = warn.Owner.WindowStartupLocation;
                warn.Show();
                LogHelper.Info("有桥专员正在进行加桥确认操作，请稍后重试！");
            }
            else
            {
                LogHelper.Error("运行一键过桥失败");
            }

            loadingUI.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 检查是否有对应的桥
        /// </summary>
        /// <param name="seletedBridgeInfos"></param>
        /// <returns></returns>
        private List<string> CheckBridgeExists(List<BatchCrossBridgeModel> seletedBridgeInfos)
        {
            List<string> notExistsBriges = new List<string>();
            foreach (var bridInfo in seletedBridgeInfos)
            {
                var userBridge = UserBridgeHandler.Instance.GetBridgeById(bridInfo.InstId, bridInfo.InstTraderId);
                if (userBridge == null)
                {
                    notExistsBriges.Add(bridInfo.InstName + "(" + bridInfo.InstTraderName + ")");
                }
            }
            return notExistsBriges;
        }

        /// <summary>
        /// 获取选中的桥及订单
        /// </summary>
        /// <returns></returns>
        public List<BatchCrossBridgeModel> GetSeletedBridgeOrder()
        {
            // Builds header-only models, with Ids and names but no ProcessDetails, for each bridge
            // that has at least one ticked row; they are used to check for nothing chosen and for
            // missing bridges before confirming.
            List<BatchCrossBridgeModel> selectedResults = new List<BatchCrossBridgeModel>();

            // 获取选中的机构
            foreach (var bridge in orderDic)
            {
                // Same position-based pairing of bridge index and modelDic entry as in
                // ConvertToModels.
                var selectModel = modelDic.ElementAt(bridge.Key);

                //获取选中的订单
                bool isSeleted = false;
                foreach (var item in bridge.Value)
                {
                    if (item.IsSelectedFlag)
                    {
                        isSeleted = true;
                        break;
                    }
                }

                //有选中，则加入（这样的机构打折才不会没保存记住）
                if (isSeleted)
                {
                    selectedResults.Add(new BatchCrossBridgeModel
                    {
                        InstId = selectModel.Value.InstId,
                        InstName = selectModel.Value.InstName,
                        InstTraderId = selectModel.Value.InstTraderId,
                        InstTraderName = selectModel.Value.InstTraderName,
                    });
                }
            }
            return selectedResults;
        }

        /// <summary>
        /// 确认选中订单加桥
        /// </summary>
        /// <param name="bridgeIndex">桥index</param>
        /// <returns></returns>
        public async Task ConfirmBrigeOrder(int bridgeIndex)
        {
            // Steps run in this order: reject when nothing is ticked, reject when a chosen bridge
            // is missing, prune unticked rows, send, then reload.
            var selectModels = GetSeletedBridgeOrder();

            if (selectModels.Count == 0)
            {
                string warnMsg = "没有确认的订单";

                if (warn != null)
                {
                    warn.Close();
                }
                // This dialog and the two below are not subscribed to Warn_Closed, so warn keeps
                // pointing at them after they close.
                warn = new Frame.UI.SysWarnGUI
                {
                    Owner = mainWindow
                };
                warn.tbTitle.Text = "确认一键加桥";
                warn.tbMsg.Text = warnMsg;
                warn.WindowStartupLocation = warn.Owner.WindowStartupLocation;
                warn.Show();
                return;
            }

            //检查选中的订单对应的桥是否存在
            var missBridgs = CheckBridgeExists(selectModels);
            if (missBridgs.Count > 0)
            {
                var errorMsg = "请先新建桥: " + string.Join(",", missBridgs);
                if (warn != null)
                {
                    warn.Close();
                }

                warn = new Frame.UI.SysWarnGUI();
                warn.Owner = mainWindow;
                warn.tbTitle.Text = "缺桥提示";
                warn.tbMsg.Text = errorMsg;
                warn.WindowStartupLocation = warn.Owner.WindowStartupLocation;
                warn.Show();
                LogHelper.Info("确认前缺桥提示， " + Ats.Foundation.Message.MsgHelper.Serializer(missBridgs));
                return;
            }


            // 回显剩余订单到modelDic
            ConvertToModels();

            // 确认加桥
            List<BatchCrossBridgeModel> totalModels = new List<BatchCrossBridgeModel>();

            // Models whose ProcessDetails became empty after pruning are not sent.
            foreach (var modelValue in modelDic)
            {
                if (modelValue.Value.ProcessDetails.Count > 0)
                {
                    totalModels.Add(modelValue.Value);
                }
            }

            if (totalModels.Count > 0)
            {
                loadingUI.Visibility = Visibility.Visible;
                // 确认加桥（item1：确认失败的内码,item2证券去重提示，批量加桥一次的确认失败的最多一个（提示浮窗）

                var confirmResult = await BrokerCEDAServer.Instance.ConfirmBatchCrossBridgeOrders(totalModels).ConfigureAwait(true);
                // A non-empty Item2 is shown as a rerun conflict and takes precedence over any
                // exec Ids in Item1.
                if (!string.IsNullOrEmpty(confirmResult.Item2))
                {
                    //说明：批量加桥一次的确认失败的最多一个其他失败都重试下或者其他连线错误，被其他人运行过程
                    var errorMsg = $"确认失败，功能重新被运行，数据已刷新，请重试";
                    if (warn != null)
                    {
                        warn.Close();
                    }

                    warn = new Frame.UI.SysWarnGUI();
                    warn.Owner = mainWindow;
                    warn.tbTitle.Text = "一键加桥失败";
                    warn.tbMsg.Text = errorMsg;
                    warn.WindowStartupLocation = warn.Owner.WindowStartupLocation;
                    warn.Show();
                }
                else if (confirmResult.Item1 != null && confirmResult.Item1.Count > 0)
                {
                    // Item1 holds the exec Ids that failed, joined with commas, for example
                    // "内码A,B的成交单添加桥失败".
                    var errorMsg = $"内码" + string.Join(",", confirmResult.Item1) + $"的成交单添加桥失败";
                    if (warn != null)
                    {
                        warn.Close();
                    }

                    warn = new Frame.UI.SysWarnGUI();
                    warn.Owner = mainWindow;
                    warn.tbTitle.Text = "一键加桥部分订单失败";
                    warn.tbMsg.Text = errorMsg;
                    warn.WindowStartupLocation = warn.Owner.WindowStartupLocation;
                    warn.Show();
                }
                else
                {
                    LogHelper.Debug("一键加桥成功");
                }

                loadingUI.Visibility = Visibility.Collapsed;
            }

            // 查询过桥结果，导航到指定桥
            QueryLastRunResult(bridgeIndex);
        }
    }

    /// <summary>
    /// 机构加桥结果ViewModel
    /// </summary>
    public class BridgeInfoViewModel : BaseViewModel
    {
        public string InstitutionId { get; set; }
        public string TraderId { get; set; }

        private string bridgeNameShow = string.Empty;
        /// <summary>
        /// "InstName(TraderName)" as set by ConvertToViewModel.
        /// </summary>
        public string Item1
        {
            get { return this.bridgeNameShow; }
            set
            {
                this.bridgeNameShow = value;
                OnPropertyChanged("Item1");
            }
        }

        private string orderCountShow = string.Empty;
        /// <summary>
        /// Quota text "used/total" as set by ConvertToViewModel.
        /// </summary>
        public string Item2
        {
            get { return this.orderCountShow; }
            set
            {
                this.orderCountShow = value;
                OnPropertyChanged("Item2");
            }
        }

        private string usedLimitedShow = string.Empty;
        public string UsedLimitedShow
        {
            get { return this.usedLimitedShow; }
            set { this.SetProperty(ref this.usedLimitedShow, value); }
        }
    }

    /// <summary>
    /// 订单信息ViewModel
    /// </summary>
    public class BridgeOrderInfoViewModel : BaseViewModel
    {
        public string ExecOrderId { get; set; }

        private bool isSelectedFlag = false;
        /// <summary>
        /// Raises the change notice by hand so that bulk changes from SetAllBridgeOrderIsSelected
        /// update the checkboxes.
        /// </summary>
        public bool IsSelectedFlag
        {
            get { return isSelectedFlag; }
            set
            {
                isSelectedFlag = value;
                OnPropertyChanged("IsSelectedFlag");
            }
        }

        private string orderSeq = string.Empty;
        /// <summary>
        /// Holds the exec record's seq as text, not the trade time position.
        /// </summary>
        public string OrderSeq
        {
            get { return orderSeq; }
            set
            {
                orderSeq = value;
                OnPropertyChanged("OrderSeq");
            }
        }

        private string brokerAName = string.Empty;
        public string BrokerAName
        {
            get { return brokerAName; }
            set
            {
                brokerAName = value;
                OnPropertyChanged("BrokerAName");
            }
        }

        private string brokerBName = string.Empty;
        public string BrokerBName
        {
            get { return brokerBName; }
            set
            {
                brokerBName = value;
                OnPropertyChanged("BrokerBName");
            }
        }

        private string orderText = string.Empty;
        public string OrderText
        {
            get { return orderText; }
            set
            {
                orderText = value;
                OnPropertyChanged("OrderText");
            }
        }

    }
}
