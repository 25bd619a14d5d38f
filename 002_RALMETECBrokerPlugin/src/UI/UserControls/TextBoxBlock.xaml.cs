/*
 * A numeric field that shows a label (TB_Name) when it has a value and an edit box (TBox_Name)
 * when blank. Input is filtered as it is typed, and any box content outside 1..99999 is wiped.
 * Pressing Enter or losing focus commits a parsed value into Text, which switches back to the
 * label. Double-clicking the label reopens the box, and the global DragDrop.CanDrop flag follows
 * the visible part.
 */
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Broker.Plugin.Utils.wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DragDrop = RALMETEC.Broker.Plugin.Utils.wpf.DragDrop;

namespace RALMETEC.Broker.Plugin.UI.UserControls
{
    /// <summary>
    /// Interaction logic for TextBoxBlock.xaml
    /// </summary>
    public partial class TextBoxBlock : UserControl
    {
        /// <summary>
        /// The property is registered as "Text" with an empty-string default, so a new control
        /// starts in edit mode once shown.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBoxBlock), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnTextChangedCallback)));

        public TextBoxBlock()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Trims the value and stores it with SetCurrentValue, so a binding stays in place, and
        /// updates the label and box, so values set by a binding also show. Null values are skipped.
        /// </summary>
        public static void OnTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBoxBlock tb)
            {
                if (e.NewValue is string newValue)
                {
                    tb.SetCurrentValue(TextProperty, newValue.Trim());
                    tb.ShowText();
                }
            }
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }

            set
            {
                SetValue(TextProperty, value);
                // The callback only runs when the value changes. Calling ShowText here also resets
                // visibility when the same value is assigned again.
                ShowText();
            }
        }

        /// <summary>
        /// Shows the label for a stored text and the box for an empty one; both read Text back,
        /// so they show the stored value.
        /// </summary>
        private void ShowText()
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                TB_Name.Visibility = Visibility.Collapsed;
                TBox_Name.Visibility = Visibility.Visible;
            }
            else
            {
                TB_Name.Visibility = Visibility.Visible;
                TBox_Name.Visibility = Visibility.Collapsed;
                DragDrop.CanDrop = true;
            }
            TB_Name.Text = Text;
            TBox_Name.Text = Text;
        }

        private void TBoxName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Losing focus runs the commit path with a null key, which counts as Enter.
            TBoxName_KeyDown(sender, null);
        }

        private void TBoxName_KeyDown(object sender, KeyEventArgs e)
        {
            // Text that cannot be parsed keeps focus in the box, and empty text leaves the box as
            // it is. Only a parsable number is committed. For example, "123" becomes Text "123"
            // and shows the label.
            if (!string.IsNullOrEmpty(this.TBox_Name.Text.Trim()) && int.TryParse(this.TBox_Name.Text.Trim(), out int nValue))
            {
                if (e == null || e.Key == Key.Return)
                {
                    if (string.IsNullOrEmpty(this.TBox_Name.Text))
                    {
                        this.Focus();
                    }
                    this.TB_Name.Visibility = Visibility.Visible;
                    this.TBox_Name.Visibility = Visibility.Collapsed;

                    DragDrop.CanDrop = true;
                    Text = this.TBox_Name.Text.Trim();
                }
            }
            else if (!string.IsNullOrEmpty(this.TBox_Name.Text.Trim()))
            {
                this.TBox_Name.Focus();
            }
        }

        private void TBoxName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // The text-changed handler then sees empty text and leaves the box blank.
                this.TBox_Name.Text = string.Empty;
            }
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click or more enters edit mode. The trimmed label text is selected so
            // typing replaces it.
            if (e.ClickCount > 1)
            {                
                this.TB_Name.Visibility = Visibility.Collapsed;
                this.TBox_Name.Visibility = Visibility.Visible;
                DragDrop.CanDrop = false;
                this.TBox_Name.Text = this.TB_Name.Text.Trim();
                this.TBox_Name.SelectAll();
                this.TBox_Name.Focus();
            }
        }

        private void TBox_Name_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Five characters is the longest input, matching the 99999 cap, unless a selection is
            // being replaced. Into an empty box the first character must pass IsNumberWithoutZero;
            // later characters must pass IsNumber.
            if (!string.IsNullOrEmpty(TBox_Name.Text) && TBox_Name.Text.Length == 5 && string.IsNullOrEmpty(TBox_Name.SelectedText))
            {
                e.Handled = true;
                return;
            }
            if (!string.IsNullOrEmpty(TBox_Name.Text) && !e.Text.IsNumber())
            {
                e.Handled = true;
            }
            else if (string.IsNullOrEmpty(TBox_Name.Text) && !e.Text.IsNumberWithoutZero())
            {
                e.Handled = true;
            }
        }


        void TBox_Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            
            // The content is wiped if it is non-numeric, zero, negative or above 99999. For
            // example, selecting all of "123" and typing "0" gives "0", which is cleared here.
            if ( string.IsNullOrEmpty(TBox_Name.Text)||!int.TryParse(TBox_Name.Text, out int value)|| value > 99999|| value <= 0)
            {
                TBox_Name.Text = string.Empty;
            }

        }
    }
}
