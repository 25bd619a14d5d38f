/*
 * Shows one watermark text in tb_bondType next to element C0, and lets callers replace or hide
 * both later through ReflashWaterContent.
 */
using System.Windows.Controls;

namespace RALMETEC.Broker.Plugin.UI.UserControls
{
    /// <summary>
    /// UserWaterMarkControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserWaterMarkControl : UserControl
    {
        string _waterContent = "";
        public UserWaterMarkControl()
        {
            InitializeComponent();
        }

        public UserWaterMarkControl(string waterContent)
        {
            InitializeComponent();
            _waterContent = waterContent;
            tb_bondType.Text = waterContent;
        }

        public void ReflashWaterContent(string waterContent)
        {
            // Null, empty, whitespace-only or exactly "FIXED" collapses both elements and keeps
            // the old text. Any other value, such as "ABC", sets the text and makes both elements
            // visible again.
            if (string.IsNullOrWhiteSpace(waterContent) || waterContent== "FIXED")
            {
                this.C0.Visibility = System.Windows.Visibility.Collapsed;
                this.tb_bondType.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            this.tb_bondType.Text = waterContent;
            this.C0.Visibility = System.Windows.Visibility.Visible;
            this.tb_bondType.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
