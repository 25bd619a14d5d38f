/*
 * Keeps one FindGoodsGUI window at a time behind a lazily filled singleton field: get() builds the
 * window only when the field is empty, and the window's own Closed handler empties it again.
 */
using RALMETEC.Broker.Plugin.UI.Floating;

namespace RALMETEC.Broker.Plugin.Utils.Cache
{
    /// <summary>
    /// 浮动价格窗口只有一个：get() 返回它，关闭后下次 get() 新建
    /// </summary>
    public class FwdFormCacheImpl
    {
        private static FwdFormCacheImpl instance = new FwdFormCacheImpl();

        public static FwdFormCacheImpl Instance
        {
            get { return instance; }
        }

        private FindGoodsGUI form;

        private FwdFormCacheImpl()
        {
        }

        public FindGoodsGUI get()
        {
            if (form == null)
            {
                form = new FindGoodsGUI();
                // Clearing the field on close is what lets the next get() build a new window
                // instead of returning a closed one.
                form.Closed += (s, e) => form = null;
            }
            return form;
        }
    }
}
