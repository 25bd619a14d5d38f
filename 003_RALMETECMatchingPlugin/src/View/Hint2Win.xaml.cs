/*
 * Dialog that shows a given message text and sets the application's main window as its owner when
 * one exists.
 */
using System.Windows;

namespace RALMETEC.Matching.Plugin.View
{
    /// <summary>
    /// 提示框：显示一条消息
    /// </summary>
    public partial class Hint2Win : Window
    {
        public Hint2Win(string message)
        {
            InitializeComponent();
            tbMsg.Text = message;
            Owner = Application.Current?.MainWindow;
        }
    }
}
