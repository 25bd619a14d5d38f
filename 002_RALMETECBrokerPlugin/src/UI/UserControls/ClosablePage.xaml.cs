namespace RALMETEC.Broker.Plugin.UI.CustomUI
{
    using System.Windows;

    /// <summary>
    /// Carries the page number for a routed page-change event. CurrentPage is set by whoever raises
    /// the event, since the constructor only passes the event and its source to the base class.
    /// </summary>
    public class CurrentPageChangeEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// 当前页数
        /// </summary>
        public int CurrentPage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentPageChangeEventArgs"/> class.
        /// </summary>
        /// <param name="routedEvent">前页数的RoutedEvent.</param>
        /// <param name="source">当该事件被引发时引用的自定义的source(例如：mainwindow).</param>
        public CurrentPageChangeEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }
}
