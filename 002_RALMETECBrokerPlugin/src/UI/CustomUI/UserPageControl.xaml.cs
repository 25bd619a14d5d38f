/*
 * Pager control that keeps a current page between FirstPage and LastPage and moves it with first,
 * previous, next and last buttons, or with a number typed into tb_CurrentPage and confirmed with
 * Enter. Each of these paths goes through the CurrentPage setter, which raises PropertyChanged and
 * the bubbling CurrentPageChangeEvent with the new number. The handlers then rewrite the text box
 * and call SetControlStatus so the buttons match the page reached. The FirstPage and LastPage
 * setters do not refresh the buttons, so RefalshPage is needed after changing the range.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
namespace RALMETEC.Broker.Plugin.UI.CustomUI
{
    /// <summary>
    /// UserPageControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserPageControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int firstPage = 1;

        private int lastPage = 3;

        private int currentPage = 1;
        public UserPageControl()
        {
            InitializeComponent();
            SetControlStatus();
        }


        /// <summary>
        /// Bubble routing lets a parent element handle page changes from a nested pager through
        /// AddHandler or the CurrentPageChangeEvent wrapper.
        /// </summary>
        public static readonly RoutedEvent CurrentPageChangeRouteEvent =
            EventManager.RegisterRoutedEvent("CurrentPageChangeEvent", RoutingStrategy.Bubble, typeof(EventHandler<CurrentPageChangeEventArgs>), typeof(UserPageControl));

        /// <summary>
        /// 当前页更改事件
        /// </summary>
        public event EventHandler<CurrentPageChangeEventArgs> CurrentPageChangeEvent
        {
            add { AddHandler(CurrentPageChangeRouteEvent, value); }
            remove { RemoveHandler(CurrentPageChangeRouteEvent, value); }
        }

        private void OnCurrentPageChangeEvent()
        {
            // The page is read after the field was updated, so handlers receive the new number.
            CurrentPageChangeEventArgs a = new CurrentPageChangeEventArgs(UserPageControl.CurrentPageChangeRouteEvent, this);
            a.CurrentPage = this.CurrentPage;
            RaiseEvent(a);
        }

        /// <summary>
        /// 开始页值大于0，且小于等于结尾页<para></para>
        /// 如：设置3，则从第三页开始显示
        /// </summary>
        public int FirstPage
        {
            get
            {
                return firstPage;
            }
            set
            {
                if (firstPage != value)
                {
                    // firstPage is assigned before CurrentPage, so handlers fired by the setter
                    // already see the new lower bound; button states are left as they were.
                    CurrentPage = firstPage = value;
                    tb_CurrentPage.Text = CurrentPage.ToString();
                }
            }
        }

        /// <summary>
        /// 结尾页值大于0，且大于等开始页
        /// </summary>
        public int LastPage
        {
            get
            {
                return lastPage;
            }
            set
            {
                if (lastPage != value)
                {
                    lastPage = value;
                    tb_PageCount.Text = lastPage.ToString();
                    // Clamps through the field, not the property, so neither PropertyChanged nor
                    // the routed event fires: current 5 with LastPage set to 3 becomes 3 without
                    // notice.
                    if (currentPage > lastPage)
                    {
                        currentPage = lastPage;
                    }
                }
            }
        }

        /// <summary>
        /// 当前页面，可赋值，初始值1
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                // Writes the number held before this assignment; every caller below rewrites the
                // text afterwards so the box shows the new page.
                tb_CurrentPage.Text = CurrentPage.ToString();
                // Assigning the page already held raises nothing, e.g. entering the current number
                // again and pressing Enter.
                if (currentPage != value)
                {
                    currentPage = value;
                    NotifyPropertyChanged("CurrentPage");
                    OnCurrentPageChangeEvent();
                }
            }
        }

        /// <summary>
        /// Changes the page and notifies bindings under the name CurrentPage without raising the
        /// routed event or touching the text box or buttons.
        /// </summary>
        public int CurrentPageEX
        {
            get
            {
                return currentPage;
            }
            set
            {
                if (currentPage != value)
                {
                    currentPage = value;
                    NotifyPropertyChanged("CurrentPage");
                }
            }
        }

        private void btn_First_Click(object sender, RoutedEventArgs e)
        {
            this.CurrentPage = FirstPage;
            tb_CurrentPage.Text = CurrentPage.ToString();
            SetControlStatus();
        }

        private void btn_Pre_Click(object sender, RoutedEventArgs e)
        {
            // Clamped at FirstPage: with FirstPage 1 and page 1, 0 is below it and the page stays
            // 1.
            this.CurrentPage = (CurrentPage - 1 < FirstPage) ? FirstPage : (CurrentPage - 1);
            tb_CurrentPage.Text = CurrentPage.ToString();
            SetControlStatus();
        }

        private void btn_Next_Click(object sender, RoutedEventArgs e)
        {
            // Clamped at LastPage: with LastPage 3 and page 3, 4 exceeds it and the page stays 3.
            this.CurrentPage = (CurrentPage + 1 > LastPage) ? LastPage : (CurrentPage + 1);
            tb_CurrentPage.Text = CurrentPage.ToString();
            SetControlStatus();
        }

        private void btn_End_Click(object sender, RoutedEventArgs e)
        {
            this.CurrentPage = LastPage;
            tb_CurrentPage.Text = CurrentPage.ToString();
            SetControlStatus();
        }

        private void tb_CurrentPage_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks as handled, and so rejects, any typed text containing a non-digit.
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void tb_CurrentPage_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int num = -1;
                // 数字类型
                if (int.TryParse(tb_CurrentPage.Text.ToString(), out num))
                {
                    // Out-of-range numbers are clamped: with pages 1 to 3, entering 0 gives 1 and
                    // 7 gives 3.
                    if (num < firstPage)
                    {
                        this.CurrentPage = firstPage;
                    }
                    else if (num > lastPage)
                    {
                        this.CurrentPage = lastPage;
                    }
                    else
                    {
                        this.CurrentPage = num;
                    }
                    tb_CurrentPage.Text = CurrentPage.ToString();
                    SetControlStatus();
                    virtualBox.Focus();
                }
                else
                {
                    // Text that does not parse, such as an empty box, is replaced by the current
                    // page and no event is raised.
                    tb_CurrentPage.Text = CurrentPage.ToString();
                    virtualBox.Focus();
                }
            }
        }

        private void SetControlStatus()
        {
            // When FirstPage equals LastPage both conditions hold and all four buttons are
            // disabled.
            if (this.currentPage == this.firstPage)
            {
                this.btn_First.IsEnabled = false;
                this.btn_Pre.IsEnabled = false;
            }
            else
            {
                this.btn_First.IsEnabled = true;
                this.btn_Pre.IsEnabled = true;
            }

            if (this.currentPage == this.lastPage)
            {
                this.btn_End.IsEnabled = false;
                this.btn_Next.IsEnabled = false;
            }
            else
            {
                this.btn_End.IsEnabled = true;
                this.btn_Next.IsEnabled = true;
            }
        }

        /// <summary>
        /// Only re-evaluates button states, which the FirstPage and LastPage setters leave
        /// unchanged.
        /// </summary>
        public void RefalshPage()
        {
            SetControlStatus();
        }
    }
}
