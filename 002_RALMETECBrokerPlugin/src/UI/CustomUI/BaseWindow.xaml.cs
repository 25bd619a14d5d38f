/*
 * A window that moves while the left mouse button is held down on it and closes when its close
 * button is clicked.
 */
using RALMETEC.Frame.WebApi;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Broker.Plugin.UI.CustomUI
{
    /// <summary>
    /// BaseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BaseWindow : Window
    {
        public BaseWindow()
        {
            InitializeComponent();
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is pressed, which this handler's event
            // ensures.
            this.DragMove();
        }
        private void btnCloseWin_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
