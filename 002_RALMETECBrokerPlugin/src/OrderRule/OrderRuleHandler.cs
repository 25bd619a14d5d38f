/*
 * Decides whether an order's volume rows have click pricing turned on, by looking up each row's
 * goods code together with its forward id or its own id in the click-price cache, and opens the
 * manual order window for those rows. The check methods return true at the first row that is
 * turned on. The two open methods build a ManualUI and call Init so its size is known, then show
 * it in a topmost, centered TransactionFlowGUI. The forward variant passes its volume list
 * straight through, while the other filters rows by the same cache lookup.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.OrderFlow;
using RALMETEC.Broker.Plugin.UI;
using RALMETEC.Broker.Plugin.UI.Manual;
using RALMETEC.Broker.Plugin.UI.Manual.Cache;
using System.Collections.Generic;
using System.Windows;

namespace RALMETEC.Broker.Plugin.OrderRule {
    /// <summary>
    /// 按下标价的，订单规则约束实现
    /// </summary>
    public class OrderRuleHandler {

        /// <summary>
        /// 订单是否开启了点价
        /// 排风下标价，点价并且授权了，就可以下单
        /// </summary>
        /// <param name="volumeDatas"></param>
        /// <returns></returns>
        public static bool IsCheckPrice(List<VolumeData> volumeDatas) {
            bool isCheck = false;
            // Stops at the first row whose cache status is on; an empty list, or one where every
            // row lacks Vo, yields false.
            foreach (var item in volumeDatas) {
                if (item.Vo == null) continue;
                // Forward rows are looked up by goods code plus FwdId, not by the row's own id.
                if (ClickPriceCacheImpl.Instance.GetStatusById(item.Vo.goodCode, item.Vo.FwdId)) {
                    isCheck = true;
                    break;
                }
            }
            return isCheck;
        }

        /// <summary>
        /// 点击下标价，排风下标
        /// </summary>
        /// <param name="win"></param>
        /// <param name="volumeList"></param>
        /// <param name="goodsPo"></param>
        /// <param name="isGVN"></param>
        public static void ClickUnderlineFwdOrder(Window win, List<GoodsVolumeVo> volumeList, GoodsPo goodsPo, bool isGVN) {
            ManualUI content = new ManualUI()
            {
                VolumeList = volumeList,
                GoodsPo = goodsPo,
                IsGVN = isGVN,
                IsFwd = true
            };
            // Init runs before the window is built because the window takes its Height and Width
            // from the initialized content.
            content.Init();
            var win2 = new TransactionFlowGUI
            {
                Height = content.Height,
                Width = content.Width,
                Owner = win,
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = content
            };
            // Show is non-modal, so this method returns at once while the window stays open.
            win2.Show();
        }

        /// <summary>
        /// 订单是否开启了点价
        /// 不排风下标，点价并且授权了，就可以下单
        /// </summary>
        /// <param name="volumeDatas"></param>
        /// <returns></returns>
        public static bool IsSpotOrFwd(List<VolumeData> volumeDatas, bool isFwd) {
            bool isCheck = false;
            // isFwd only picks the lookup key, FwdId when true and id when false; the true branch
            // gives the same result as IsCheckPrice.
            if (isFwd) {
                foreach (var item in volumeDatas) {
                    if (item.Vo == null) continue;
                    if (ClickPriceCacheImpl.Instance.GetStatusById(item.Vo.goodCode, item.Vo.FwdId)) {
                        isCheck = true;
                        break;
                    }
                }
            } else {
                foreach (var item in volumeDatas) {
                    if (item.Vo == null) continue;
                    if (ClickPriceCacheImpl.Instance.GetStatusById(item.Vo.goodCode, item.Vo.id)) {
                        isCheck = true;
                        break;
                    }
                }
            }
            return isCheck;
        }

        /// <summary>
        /// 点击下标价，不排风下标
        /// </summary>
        /// <param name="win"></param>
        /// <param name="volumeDatas"></param>
        /// <param name="goodsPo"></param>
        /// <param name="isGVN"></param>
        public static void ClickUnderlineOrder(Window win, List<VolumeData> volumeDatas, GoodsPo goodsPo, bool isGVN, bool isFwd) {
            var volumeList = new List<GoodsVolumeVo>();

            foreach (var item in volumeDatas) {
                if (item.Vo == null) continue;
                // The two conditions exclude each other, so each row is added at most once; rows
                // whose status is off are dropped, and if none remain the window still opens with
                // an empty list.
                if (isFwd && ClickPriceCacheImpl.Instance.GetStatusById(item.Vo.goodCode, item.Vo.FwdId)) {
                    volumeList.Add(item.Vo);
                }
                if (!isFwd && ClickPriceCacheImpl.Instance.GetStatusById(item.Vo.goodCode, item.Vo.id)) {
                    volumeList.Add(item.Vo);
                }
            }

            // Unlike the forward variant, IsFwd is not set on this content.
            ManualUI content = new ManualUI()
            {
                VolumeList = volumeList,
                GoodsPo = goodsPo,
                IsGVN = isGVN
            };
            content.Init();

            var win2 = new TransactionFlowGUI
            {
                Height = content.Height,
                Width = content.Width
            };
            // When no caller window is given, the application's main window becomes the owner.
            if (win == null)
            {
                win2.Owner = Application.Current.MainWindow;
            }
            else
            {
                win2.Owner = win;
            }
            win2.Topmost = true;
            win2.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win2.Content = content;
            win2.Show();
        }
    }
}
