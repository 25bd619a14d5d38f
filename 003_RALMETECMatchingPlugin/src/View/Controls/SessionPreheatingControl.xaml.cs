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
    /// SessionPreheatingControl.xaml 的交互逻辑
    /// </summary>
    public partial class SessionPreheatingControl : UserControl
    {
        public SessionPreheatingControl()
        {
            this.InitializeComponent();

            //将grid的滚动事件传递给外层的scrollviewer滚动
            UseTheScrollViewerScrolling(this.grid);
        }

        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            fElement.PreviewMouseWheel += delegate (object sender, MouseWheelEventArgs e)
            {
                // Copies the device, timestamp and delta into a new MouseWheel event raised on the
                // same element. The original preview event is not marked handled.
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                fElement.RaiseEvent(eventArg);
            };
        }
    }
}
