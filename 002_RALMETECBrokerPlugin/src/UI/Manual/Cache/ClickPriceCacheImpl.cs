/*
 * Process-wide singleton recording which quotes were clicked, as a two-level concurrent map from
 * bond code to quote id to a flag. AddOrUpdateStatus sets a flag, GetStatusById reads it with any
 * missing level meaning false, and ClearNotExitId prunes a bond's ids that are absent from the
 * current quote list.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.UI.Manual.Cache
{
    /// <summary>
    /// 点击核实价缓存：按券代码、再按报价 id(现券 id 或远期 FwdId)记点击状态；未记过的为 false
    /// </summary>
    public class ClickPriceCacheImpl : IClickPriceCache
    {
        private static ClickPriceCacheImpl instance = new ClickPriceCacheImpl();

        public static ClickPriceCacheImpl Instance
        {
            get { return instance; }
        }

        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> dic = new ConcurrentDictionary<string, ConcurrentDictionary<string, bool>>();

        private ClickPriceCacheImpl()
        {
        }

        /// <summary>
        /// 没有 id 的报价(如无远期的 FwdId)不记
        /// </summary>
        public void AddOrUpdateStatus(string goodCode, string id, bool status)
        {
            if (goodCode == null || id == null)
            {
                return;
            }
            // GetOrAdd creates the inner map on a bond's first quote; the indexer then overwrites
            // any earlier flag for that id.
            dic.GetOrAdd(goodCode, key => new ConcurrentDictionary<string, bool>())[id] = status;
        }

        public bool GetStatusById(string goodCode, string id)
        {
            ConcurrentDictionary<string, bool> statuses;
            bool status;
            // Null codes or ids, an unknown bond, an unknown id and a stored false all give false.
            return goodCode != null && id != null && dic.TryGetValue(goodCode, out statuses) && statuses.TryGetValue(id, out status) && status;
        }

        public void ClearNotExitId(string goodCode, List<string> idList)
        {
            ConcurrentDictionary<string, bool> statuses;
            if (goodCode == null || !dic.TryGetValue(goodCode, out statuses))
            {
                return;
            }
            // ConcurrentDictionary.Keys returns a snapshot, so removing inside the loop is
            // allowed; e.g. stored ids A, B, C with idList [A] leave only A.
            foreach (string id in statuses.Keys)
            {
                if (!idList.Contains(id))
                {
                    statuses.TryRemove(id, out _);
                }
            }
        }
    }
}
