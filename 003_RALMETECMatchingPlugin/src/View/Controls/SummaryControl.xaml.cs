/*
 * Sets up a user control so that mouse-wheel input over its grid is also raised as a bubbling
 * MouseWheel event from that grid. The constructor wires this up once, straight after
 * InitializeComponent creates the grid.
 */
namespace RALMETEC.Matching.Plugin.View.Controls
{
    using RALMETEC.Matching.Plugin.ViewModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    /// <summary>
    /// SummaryControl.xaml 的交互逻辑
    /// </summary>
    public partial class SummaryControl : UserControl
    {
        public SummaryControl()
        {
            this.InitializeComponent();

            //将grid的滚动事件传递给外层的scrollviewer滚动
            UseTheScrollViewerScrolling(this.grid);
        }

        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            fElement.PreviewMouseWheel += delegate (object sender, MouseWheelEventArgs e)
            {
                // Rebuilds the wheel event with the same delta and raises it on the element, with
                // the grid as its source, so it can bubble to ancestors.
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                fElement.RaiseEvent(eventArg);
            };
        }
    }
}
