/*
 * Remembers per key whether a row's text was edited, in a thread-safe dictionary. Add overwrites
 * any earlier flag, DeleteByKey and Clear forget keys, and CheckEditStatus reads the flag.
 */
using System.Collections.Concurrent;

namespace RALMETEC.Broker.Plugin.UI.BridgeDesign.EditMemory
{
    /// <summary>
    /// 过桥列表中本人改过文本的成交，按 execId 记住；没记过的 key 为未编辑
    /// </summary>
    public class BridgeEditMemoryImpl : BridgeEditMemory
    {
        private readonly ConcurrentDictionary<string, bool> edits = new ConcurrentDictionary<string, bool>();

        public void Add(string key, bool isEdit)
        {
            edits[key] = isEdit;
        }

        public void Clear()
        {
            edits.Clear();
        }

        public void DeleteByKey(string key)
        {
            edits.TryRemove(key, out _);
        }

        public bool CheckEditStatus(string key)
        {
            // A key stored with false and a key never stored both give false.
            return edits.TryGetValue(key, out var isEdit) && isEdit;
        }
    }
}
