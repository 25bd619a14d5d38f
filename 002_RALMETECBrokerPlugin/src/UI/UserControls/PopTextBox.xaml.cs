/*
 * A lookup control that switches between a read-only label (TBName) and an edit box (TBoxName).
 * Entering edit mode or typing raises TextChanged. Right after that, the control reads the static
 * PopDataList shared by all instances to decide whether to open the suggestion popup. Choosing a
 * row by Enter, mouse-up or mouse-down copies its PopShow into PopText, stores the row in
 * SeletedPopData and returns to the label. The global DragDrop.CanDrop flag is cleared while
 * editing and set again when non-blank text is shown.
 */
using RALMETEC.Broker.Plugin.Utils.wpf;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DragDrop = RALMETEC.Broker.Plugin.Utils.wpf.DragDrop;

namespace RALMETEC.Broker.Plugin.UI.UserControls
{
    /// <summary>
    /// Interaction logic for PopTextBox.xaml
    /// </summary>
    public partial class PopTextBox : UserControl
    {
        /// <summary>
        /// The property is registered under the name "PopText". Its callback trims non-empty
        /// values, so a value bound from outside also goes through the setter and updates the label
        /// and box.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("PopText", typeof(string), typeof(PopTextBox), new PropertyMetadata(null, new PropertyChangedCallback(OnTextChangedCallback)));
        /// <summary>
        /// The property has no callback. It is set only after a popup row is chosen.
        /// </summary>
        public static readonly DependencyProperty PopDataModelProperty = DependencyProperty.Register("SeletedPopData", typeof(PopDataModel), typeof(PopTextBox));

        /// <summary>
        /// This list is static, so every PopTextBox reads the same entries. The control only reads
        /// its count and binds it, so whatever fills the list decides what each popup shows.
        /// </summary>
        public static ObservableCollection<PopDataModel> PopDataList { get; } = new ObservableCollection<PopDataModel>();

        /// <summary>
        /// The event is raised with an empty term when edit mode opens and with the trimmed typed
        /// text after an edit. PopDataList.Count is checked immediately after each raise, so only
        /// entries present by then decide whether the popup opens.
        /// </summary>
        public event Action<object, string> TextChanged;

        public PopTextBox()
        {
            InitializeComponent();
        }

        public PopDataModel SeletedPopData
        {
            get
            {
                return (PopDataModel)GetValue(PopDataModelProperty);
            }

            set
            {
                SetValue(PopDataModelProperty, value);
            }
        }

        public static void OnTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PopTextBox tb)
            {
                if (e.NewValue is string newValue)
                {
                    if (!string.IsNullOrEmpty(newValue))
                    {
                        // Assigning the trimmed value through the setter re-enters this callback
                        // once. For example, " ABC " becomes "ABC", and the second pass stores the
                        // same value, so no further change fires.
                        tb.PopText = newValue.Trim();
                    }
                }
            }
        }

        public string PopText
        {
            get
            {
                return (string)GetValue(TextProperty);
            }

            set
            {
                SetValue(TextProperty, value);
                // Bindings bypass this setter, so the label and box are updated here and from the
                // callback.
                TBName.Text = value;
                TBoxName.Text = value;
                if (string.IsNullOrWhiteSpace(value))
                {
                    TBName.Visibility = Visibility.Collapsed;
                    TBoxName.Visibility = Visibility.Visible;
                }
                else
                {
                    TBName.Visibility = Visibility.Visible;
                    TBoxName.Visibility = Visibility.Collapsed;
                    DragDrop.CanDrop = true;
                }
            }
        }

        /// <summary>
        /// A double-click, or a call with a null event from the double-click handler on an empty
        /// box, enters edit mode.
        /// </summary>
        private void TBName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e == null || e.ClickCount == 2)
            {
                TBName.Visibility = Visibility.Collapsed;
                TBoxName.Visibility = Visibility.Visible;
                DragDrop.CanDrop = false;
                TBoxName.Text = TBName.Text;
                TBoxName.SelectAll();
                TBoxName.Focus();
                TextChanged(this, string.Empty);
                if (PopDataList.Count > 0)
                {
                    PopData.DataContext = PopDataList;
                    this.PopData.SelectedIndex = 0;
                    this.PopName.IsOpen = true;
                    // StaysOpen keeps the popup up while focus settles in the box. The first loss
                    // of keyboard focus turns it off again.
                    this.PopName.StaysOpen = true;
                    LogHelper.Debug($"PopDataList.Count = {PopDataList.Count}");
                }
                else
                {
                    this.PopData.DataContext = null;
                    this.PopName.IsOpen = false;
                }
            }
        }

        private void TBoxName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e == null || e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(this.TBoxName.Text))
                {
                    this.Focus();
                    return;
                }
                if (this.PopName.IsOpen)
                {
                    // With the popup open, Enter accepts the currently selected row.
                    PopData_MouseUpClick(null, null);
                }
            }
        }

        private void TBoxName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A null event is treated as Down. The index stops at the ends; with 3 rows and index
            // 2, Down leaves it at 2.
            if (e == null || e.Key == Key.Down)
            {
                if (this.PopData.SelectedIndex < (this.PopData.Items.Count - 1))
                {
                    this.PopData.SelectedIndex++;
                }
                if (this.PopData.SelectedItem != null)
                {
                    this.PopData.ScrollIntoView(this.PopData.SelectedItem);
                }
            }
            else if (e.Key == Key.Up)
            {
                if (this.PopData.SelectedIndex > 0)
                {
                    this.PopData.SelectedIndex--;
                }

                if (this.PopData.SelectedItem != null)
                {
                    this.PopData.ScrollIntoView(this.PopData.SelectedItem);
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Clearing the text makes the text-changed handler close the popup.
                this.TBoxName.Text = string.Empty;
            }
        }

        private void TBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The setters write TBoxName.Text while the box is hidden. Those writes are ignored
            // here, so they do not trigger a search.
            if (TBoxName.Visibility == Visibility.Collapsed)
            {
                return;
            }
            DragDrop.CanDrop = false;
            // No search runs when the typed text equals the label text. For example, re-entering
            // "ABC" over the label "ABC" just closes the popup.
            if (!string.IsNullOrEmpty(this.TBoxName.Text) && !this.TBName.Text.Equals(this.TBoxName.Text))
            {
                TextChanged(this, this.TBoxName.Text.Trim());
                if (PopDataList.Count > 0)
                {
                    this.PopData.DataContext = PopDataList;
                    this.PopName.IsOpen = true;
                    this.PopData.SelectedIndex = 0;
                    this.PopName.PlacementTarget = this.TBoxName;
                    this.PopName.Placement = PlacementMode.Bottom;
                }
                else
                {
                    this.PopData.DataContext = null;
                    this.PopName.IsOpen = false;
                }
            }
            else
            {
                this.PopData.DataContext = null;
                this.PopName.IsOpen = false;
            }
        }

        private void TBoxName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!this.PopName.IsOpen)
            {
                // With no popup open, losing focus is handled like pressing Enter.
                TBoxName_KeyDown(null, null);
                return;
            }
            if (this.PopName.StaysOpen)
            {
                this.PopName.StaysOpen = false;
            }
        }

        private void PopData_MouseUpClick(object sender, MouseButtonEventArgs e)
        {
            if (this.PopData.SelectedItem is PopDataModel popData)
            {
                this.PopName.IsOpen = false;
                this.PopName.StaysOpen = false;
                this.TBoxName.Visibility = Visibility.Collapsed;
                this.TBName.Visibility = Visibility.Visible;
                DragDrop.CanDrop = true;
                var popShow = popData.PopShow.Trim();
                this.TBoxName.Text = popShow;
                this.TBName.Text = popShow;
                // The PopText setter rewrites both texts and the visibility, and sets CanDrop for
                // non-blank text. SeletedPopData is set after this.
                this.PopText = this.TBoxName.Text.Trim();

                SeletedPopData = popData;
            }
        }

        private void PopData_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The row comes from the clicked TextBlock's DataContext rather than SelectedItem, so
            // the row under the pointer is used even before the selection moves.
            if (e.OriginalSource is TextBlock tb)
            {
                if (tb.DataContext is PopDataModel popData)
                {
                    this.PopName.IsOpen = false;
                    this.PopName.StaysOpen = false;
                    this.TBoxName.Visibility = Visibility.Collapsed;
                    this.TBName.Visibility = Visibility.Visible;
                    var popShow = popData.PopShow.Trim();
                    this.TBoxName.Text = popShow;
                    this.TBName.Text = popShow;
                    this.PopText = this.TBoxName.Text.Trim();
                    SeletedPopData = popData;
                }
            }
        }

        private void TBoxName_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox tb)
            {
                // A blank box opens the full edit path as if the label had been double-clicked.
                // Otherwise the existing text is selected.
                if (string.IsNullOrWhiteSpace(tb.Text))
                {
                    TBName_MouseDown(null, null);
                    return;
                }
                tb.SelectAll();
                tb.Focus();
            }

        }
    }
}
