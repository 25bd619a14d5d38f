/*
 * Shows one name row with a delete button, filled either from an AccountInfo or from an
 * ItemCheckViewModel. Both setters write the name text box through the dispatcher, and clicking
 * the button raises OnDelete with the control itself.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.ViewModel.UserControl;
using System;
using System.Windows.Controls;

namespace RALMETEC.Broker.Plugin.Design
{
    /// <summary>
    /// UserCheckUI.xaml 的交互逻辑
    /// </summary>
    public partial class UserCheckUI : UserControl
    {
        public AccountInfo AccountInfo;
        public ItemCheckViewModel model;
        public event Action<UserCheckUI> OnDelete;
        public UserCheckUI()
        {
            InitializeComponent();
        }

        public void SetWidth(int width, int tbWidth)
        {
            this.Width = width;
            this.tbName.Width = tbWidth;
        }

        public AccountInfo getAccountInfo()
        {
            return AccountInfo;
        }

        /// <summary>
        /// Returns the displayed text, so it reflects whichever setter ran last.
        /// </summary>
        public string getUserName()
        {
            return this.tbName.Text;
        }

        public void setData(AccountInfo AccountInfo)
        {
            this.AccountInfo = AccountInfo;
            // Dispatcher.Invoke lets callers on other threads set the text, blocking until the UI
            // thread applies it.
            this.Dispatcher.Invoke(() =>
            {
                this.tbName.Text = AccountInfo.Name;
            });
        }

        public void SetData(ItemCheckViewModel viewModel)
        {
            // Only model changes here; AccountInfo keeps any earlier value.
            model = viewModel;
            this.Dispatcher.Invoke(() =>
            {
                this.tbName.Text = model.Text;
            });
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Passes this control so the subscriber can tell which row to remove; without
            // subscribers nothing happens.
            OnDelete?.Invoke(this);
        }
    }
}
