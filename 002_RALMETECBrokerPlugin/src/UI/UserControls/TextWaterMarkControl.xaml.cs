/*
 * Tiles a text across MainPanel as a watermark by adding many TextBlocks. Nothing is added until
 * Init is called.
 */
using RALMETEC.Frame.Utils;
using System.Windows.Controls;

namespace RALMETEC.Broker.Plugin.UI.UserControls
{
    /// <summary>
    /// TextWaterMarkControl.xaml 的交互逻辑
    /// </summary>
    public partial class TextWaterMarkControl : UserControl
    {

        public string Text { get; set; } = $"RALMETEC";

        public TextWaterMarkControl()
        {
            InitializeComponent();
        }
        public void Init()
        {
            // Each call appends 2000 more blocks without clearing the existing ones.
            for (int i = 0; i < 2000; i++)
            {
                MainPanel.Children.Add(new TextBlock { Text = this.Text });
            }
        }

        public void Init(string text )
        {
            // Text is set first so that Init fills the new blocks with it.
            this.Text = text;
            Init();
        }
    }
}
