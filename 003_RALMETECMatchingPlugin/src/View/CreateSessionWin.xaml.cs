/*
 * Code-behind that only loads the window's XAML layout through InitializeComponent and adds no
 * logic of its own.
 */
using System.Windows;

namespace RALMETEC.Matching.Plugin.View
{
    /// <summary>
    /// CreateSessionWin.xaml 的交互逻辑
    /// </summary>
    public partial class CreateSessionWin : Window
    {
        public CreateSessionWin()
        {
            InitializeComponent();
        }
    }
}
