/*
 * Lets the user build a blacklist of institutions for one cross-bridge row, then writes that list
 * back to the row's view model. The constructor fills a shared static cache of institutions on a
 * background task and loads the row's existing blacklist entries. The search methods filter that
 * cache, and each added institution becomes a deletable UserCheckUI item. indexDic maps each
 * institution id to its item, and that is how duplicate adds are refused. Confirm replaces the
 * row's Blacklist with the current items.
 */
using RALMETEC.Broker.Plugin.Design;
using RALMETEC.Broker.Plugin.Model.DesignModel;
using RALMETEC.Broker.Plugin.ViewModel.UserControl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace RALMETEC.Broker.Plugin.ViewModel.CrossBridge
{

    //跨桥功能设置黑名单窗口VM
    public class BlackListViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the row's institution(trader) caption, copied from the row view model in the
        /// constructor.
        /// </summary>
        private string bridgeInsTraderName;
        public string BridgeInsTraderName
        {
            get => bridgeInsTraderName;
            set => SetProperty(ref bridgeInsTraderName, value);
        }

        public string SearchInsKey { get; set; }

        private string searchInsShow;
        public string SearchInsShow
        {
            get => searchInsShow;
            set => SetProperty(ref searchInsShow, value);
        }

        /// <summary>
        /// Nothing in this class reads or writes this list after it is created.
        /// </summary>
        private List<InstitutionalInfo> blackList = new List<InstitutionalInfo>();

        public ObservableCollection<InstitutionalInfo> PopData { get; set; } = new ObservableCollection<InstitutionalInfo>();

        public ObservableCollection<UserCheckUI> AddedList { get; set; } = new ObservableCollection<UserCheckUI>();

        /// <summary>
        /// Static, so every instance of this window shares one list, and the list is loaded only
        /// once.
        /// </summary>
        public static List<InstitutionalInfo> InsCache { get; set; } = new List<InstitutionalInfo>();

        /// <summary>
        /// Maps an institution id to the position it had when added and to its UI item.
        /// </summary>
        private Dictionary<string, Tuple<int, UserCheckUI>> indexDic = new Dictionary<string, Tuple<int, UserCheckUI>>();

        private BridgeConfigInfoViewModel bridgeConfigInfo;

        public BlackListViewModel(BridgeConfigInfoViewModel bridgeConfigInfo)
        {
            Task.Factory.StartNew(() =>
            {
                // The load runs only when the cache is empty. This check is not synchronised with
                // other instances doing the same check.
                if (InsCache.Count == 0)
                {
                    InsCache.AddRange(CRM.CRMService.Instance.GetAllInstByCondition(null, 20000));
                }
            });

            this.bridgeConfigInfo = bridgeConfigInfo;
            BridgeInsTraderName = bridgeConfigInfo.InsTraderShow;
            // Each stored entry goes through AddOne, so its name is read from the cache and not
            // from the stored BlackListInstName.
            if (bridgeConfigInfo.Blacklist.Count > 0)
            {
                foreach (var blInst in bridgeConfigInfo.Blacklist)
                {
                    AddOne(blInst.BlackListInstId);
                }
            }
        }

        public void SetPopDataList(string text)
        {
            // Matches the text against the short Chinese name and both pinyin forms, then keeps at
            // most 10 matches, shortest name first. For example, a 4-character name comes before
            // an 8-character name that also matches.
            var popDataList = InsCache.Where(o => o.Shortnamecn.Contains(text) || o.pinyin.Contains(text) || o.pinyinfull.Contains(text)).OrderBy(o => o.Shortnamecn.Length).Take(10).ToList();
            PopData.Clear();
            if (popDataList.Count > 0)
            {
                foreach (var pData in popDataList)
                {
                    PopData.Add(pData);
                }
            }
        }

        public Tuple<int, UserCheckUI> GetAddedItemIndex(string key)
        {
            Tuple<int, UserCheckUI> tuple = null;
            // Returns null if nothing has been added or the key is unknown.
            if (AddedList.Count > 0 && indexDic.TryGetValue(key, out var t))
            {
                tuple = t;
            }
            return tuple;
        }

        private UserCheckUI CreateUserCheckUI(InsBlackListViewModel model)
        {
            UserCheckUI uUI = new RALMETEC.Broker.Plugin.Design.UserCheckUI();
            uUI.SetWidth(475, 360);
            uUI.Margin = new System.Windows.Thickness(-6, 0, 0, 0);
            uUI.OnDelete += UserCheckUI_OnDelete;
            uUI.SetData(model);
            return uUI;
        }

        private void UserCheckUI_OnDelete(UserCheckUI userCheckUI)
        {
            // Removing the id here lets the same institution be added again later.
            if (userCheckUI.model is InsBlackListViewModel model)
            {
                indexDic.Remove(model.InsId);
            }
            AddedList.Remove(userCheckUI);
            // Unsubscribing drops this view model's handler from the removed item.
            userCheckUI.OnDelete -= UserCheckUI_OnDelete;
        }

        public void AddOne()
        {
            AddOne(SearchInsKey);
            SearchInsKey = string.Empty;
        }

        public void AddOne(string insKey)
        {
            // Waits for the background load, checking up to 30 times at 500 ms intervals (about 15
            // s). It blocks the calling thread while it waits.
            for (var i = 0; i < 30; i++)
            {
                if (InsCache.Count > 0)
                {
                    break;
                };
                System.Threading.Thread.Sleep(500);
            }
            if (!string.IsNullOrEmpty(insKey))
            {
                // An id that is already present is ignored, so the list never holds duplicates.
                if (indexDic.TryGetValue(insKey, out var t))
                {
                }
                else
                {
                    var insInfo = InsCache.FirstOrDefault(x => x.Idbkey == insKey);
                    // An id not found in the cache is dropped without any message.
                    if (insInfo != null)
                    {
                        InsBlackListViewModel iVM = new InsBlackListViewModel() { InsId = insInfo.Idbkey, Text = insInfo.Shortnamecn };
                        var uUI = CreateUserCheckUI(iVM);
                        AddedList.Add(uUI);
                        // Stores the new item's position, which is AddedList.Count - 1, next to
                        // the item.
                        indexDic[iVM.InsId] = Tuple.Create(AddedList.Count - 1, uUI);
                    }
                }
            }
        }

        public void Confirm()
        {
            List<Model.CrossBridge.BlackListInstitution> lBlackList = new List<Model.CrossBridge.BlackListInstitution>();
            foreach (var uUI in AddedList)
            {
                if (uUI.model is InsBlackListViewModel model)
                {
                    Model.CrossBridge.BlackListInstitution bInst = new Model.CrossBridge.BlackListInstitution() { BlackListInstId = model.InsId, BlackListInstName = model.Text };
                    lBlackList.Add(bInst);
                }
            }
            // Clearing and re-adding raise CollectionChanged on the row, which refreshes its
            // BlacklistShow count.
            bridgeConfigInfo.Blacklist.Clear();
            lBlackList.ForEach(x => bridgeConfigInfo.Blacklist.Add(x));
        }





    }

    /// <summary>
    /// InsId is the key used in indexDic and becomes BlackListInstId when Confirm runs.
    /// </summary>
    public class InsBlackListViewModel : ItemCheckViewModel
    {
        public string InsId { get; set; }
    }


}
