/*
 * A TextBox with two extra dependency properties: ErrorMessage, and a ValidationResult flag that
 * defaults to false. SearchBrokerControl writes both after each broker lookup.
 */
using System.Windows;
using System.Windows.Controls;


namespace RALMETEC.Bill.Plugin.CommonControl
{
    public class ValidationTextBox : TextBox
    {
        /// <summary>
        /// Registered under the name "ErrorMessage", so XAML bindings and styles refer to it by
        /// that name.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register("ErrorMessage", typeof(object), typeof(ValidationTextBox), new FrameworkPropertyMetadata(null, null));
        public string ErrorMessage
        {
            get { return (string)GetValue(DataProperty); }
            set { this.SetValue(DataProperty, value); }
        }
        public static readonly DependencyProperty ValidationResultDataProperty =
       DependencyProperty.Register("ValidationResult", typeof(bool), typeof(ValidationTextBox), new FrameworkPropertyMetadata(false, null));
        public bool ValidationResult
        {
            get { return (bool)GetValue(ValidationResultDataProperty); }
            set { this.SetValue(ValidationResultDataProperty, value); }
        }
       
    }
}
