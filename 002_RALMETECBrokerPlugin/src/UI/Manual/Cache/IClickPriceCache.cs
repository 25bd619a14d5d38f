/*
 * Every member takes goodCode first, so callers address a boolean status per goods code and then
 * by id.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.UI.Manual.Cache
{
    /// <summary>
    /// 每一只活跃券的点击核实价缓存
    /// </summary>
    public interface IClickPriceCache
    {
        void AddOrUpdateStatus(string goodCode, string id,bool status);
        bool GetStatusById(string goodCode, string id);
        void ClearNotExitId(string goodCode, List<string>idList);
    }
}
