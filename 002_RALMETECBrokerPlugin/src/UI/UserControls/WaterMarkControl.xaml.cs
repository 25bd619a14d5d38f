/*
 * Tiles the current user's full name across MainPanel as a watermark, and builds 300 TextBlocks as
 * soon as the control is constructed.
 */
using RALMETEC.Frame.Utils;
using System.Windows.Controls;

namespace RALMETEC.Broker.Plugin.UI.UserControls
{
    /// <summary>
    /// WaterMarkControl.xaml 的交互逻辑
    /// </summary>
    public partial class WaterMarkControl : UserControl
    {

        public string Text { get; set; } = LocalEnv.UserInfo.FullName;

        public WaterMarkControl()
        {
            InitializeComponent();
            Init();
        }
        public void Init()
        {
            for (int i = 0; i < 300; i++)
            {
                MainPanel.Children.Add(new TextBlock { Text = this.Text });
            }
        }

        /// <summary>
        /// Called after construction, this appends 300 more blocks with the new text, and the
        /// earlier blocks keep the old name.
        /// </summary>
        public void Init(string text )
        {
            this.Text = text;
            Init();
        }
    }
}
