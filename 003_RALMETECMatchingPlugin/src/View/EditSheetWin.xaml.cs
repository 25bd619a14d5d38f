/*
 * Code-behind for the sheet-editing window; it only loads the XAML layout and adds no logic.
 */
using System.Windows;

namespace RALMETEC.Matching.Plugin.View
{
    /// <summary>
    /// EditSheetWin.xaml 的交互逻辑
    /// </summary>
    public partial class EditSheetWin : Window
    {
        public EditSheetWin()
        {
            InitializeComponent();
        }
    }
}
