// Stand-in for the host framework's dialogs (RALMETEC.Frame.UI): plain windows with the parts the
// plug-ins set: a warning with a title and a message, and a confirmation with OK and Cancel.
using System;
using System.Windows;
using System.Windows.Controls;

namespace RALMETEC.Frame.UI
{
    public class SysWarnGUI : Window
    {
        public TextBlock tbTitle = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(10) };
        public TextBlock tbMsg = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10) };

        public SysWarnGUI()
        {
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var ok = new Button { Content = "确定", Width = 80, Margin = new Thickness(10) };
            ok.Click += (s, e) => Close();
            var panel = new StackPanel();
            panel.Children.Add(tbTitle);
            panel.Children.Add(tbMsg);
            panel.Children.Add(ok);
            Content = panel;
        }

        public void setWarnMsg(string msg)
        {
            tbMsg.Text = msg;
        }
    }

    public class MessageBoxGUI : Window
    {
        private readonly TextBlock tbMsg = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10) };
        private bool isDialog;
        private bool confirmed;

        /// <summary>Handed to OnOk when the user confirms.</summary>
        public object Data { get; set; }

        public event Action<object> OnOk;
        public event Action MOK;
        public event Action MClosed;

        public MessageBoxGUI()
        {
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var ok = new Button { Content = "确定", Width = 80, Margin = new Thickness(10) };
            ok.Click += (s, e) =>
            {
                confirmed = true;
                if (isDialog)
                {
                    DialogResult = true;
                }
                Close();
                OnOk?.Invoke(Data);
                MOK?.Invoke();
            };
            var cancel = new Button { Content = "取消", Width = 80, Margin = new Thickness(10) };
            cancel.Click += (s, e) => Close();
            // MClosed tells of a box closed without OK.
            Closed += (s, e) =>
            {
                if (!confirmed)
                {
                    MClosed?.Invoke();
                }
            };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var panel = new StackPanel();
            panel.Children.Add(tbMsg);
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>Opens the box modally; OK then sets its DialogResult.</summary>
        public new bool? ShowDialog()
        {
            isDialog = true;
            return base.ShowDialog();
        }

        public void setWarnMsg(string msg)
        {
            tbMsg.Text = msg;
        }
    }
}
