/*
 * A removable label whose Text notifies bindings when it changes.
 */
namespace RALMETEC.Broker.Plugin.ViewModel.UserControl
{
    /// <summary>
    /// 可删除的名称标签
    /// </summary>
    public class ItemCheckViewModel : BaseViewModel
    {
        private string text;

        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }
    }
}
