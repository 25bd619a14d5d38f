/*
 * Code-behind for a user control whose constructor, after InitializeComponent, forwards wheel
 * input on its named grid as a bubbling MouseWheel event raised on that grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Matching.Plugin.View.Controls
{
    /// <summary>
    /// SessionLostControl.xaml 的交互逻辑
    /// </summary>
    public partial class SessionLostControl : UserControl
    {
        public SessionLostControl()
        {
            InitializeComponent();

            /*使表格中的多行数据可滑动*/
            UseTheScrollViewerScrolling(this.grid);
        }
        /// <summary>
        /// 使表格中的多行数据可滑动
        /// </summary>
        /// <param name="fElement"></param>
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            // The copy starts at fElement itself, so only fElement and its ancestors see it, while
            // the original preview event still proceeds; calling this twice on one element raises
            // two copies per wheel turn.
            fElement.PreviewMouseWheel += (sender, e) =>
            {
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                fElement.RaiseEvent(eventArg);
            };


        }
    }
}
