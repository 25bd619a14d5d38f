/*
 * Keeps an edit flag per order key: Add records it, CheckEditStatus reads it, and DeleteByKey and
 * Clear forget entries.
 */
namespace RALMETEC.Broker.Plugin.UI.BridgeDesign.EditMemory
{
    public interface BridgeEditMemory
    {
        void Add(string key,bool isEdit);
        void Clear();
        void DeleteByKey(string key);
        /// <summary>
        /// 检查对应的key的订单是否您编辑过
        /// </summary>
        bool CheckEditStatus(string key);
    }
}
