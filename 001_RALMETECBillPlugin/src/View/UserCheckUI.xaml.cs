/*
 * A WPF control that shows one account's name and a delete button. setData stores the account and
 * shows its Name in tbName, and a button click raises OnDelete with this control so its owner can
 * remove it.
 */
using RALMETEC.Bill.Plugin.Model;
using System;
using System.Windows;
using System.Windows.Controls;
 

namespace RALMETEC.Bill.Plugin.View
{
    /// <summary>
    /// UserCheckUI.xaml 的交互逻辑
    /// </summary>
    public partial class UserCheckUI : UserControl
    {
        public AccountInfo AccountInfo;
        public event Action<UserCheckUI> OnDelete;



 
        public UserCheckUI()
        {
            InitializeComponent();
        }

        public AccountInfo getAccountInfo() {
            return AccountInfo;
        }

        public string getUserName() {
            return tbName.Text;
        }

        public void  setData(AccountInfo AccountInfo )
        {
            this. AccountInfo = AccountInfo;
 
            // Invoke runs the update on the control's UI thread and waits for it, so setData can
            // be called from any thread.
            this.Dispatcher.Invoke(new Action(
              delegate ()
              {
                  tbName.Text = AccountInfo.Name;
 
              })); 
        }

 



        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers the click does nothing.
            if (OnDelete != null)
            {
                OnDelete(this);
            }
        }

 
    }
}
