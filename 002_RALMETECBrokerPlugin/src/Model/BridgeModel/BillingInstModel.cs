/*
 * Holds one billing institution row for a WPF view. Shortnamecn, Quantity, the add/minus
 * visibilities and the border brush raise change notifications through the inherited
 * NotifyPropertyChanged so bound controls refresh. Idbkey, instcode, Createby and the two
 * short-name lists are plain properties that notify nothing. Each notifying setter compares first,
 * so assigning an equal value raises no event.
 */
using System.Windows;
using System.Windows.Media;

namespace RALMETEC.Broker.Plugin.Model.BridgeModel
{
    using RALMETEC.Foundation.Core;
    using RALMETEC.Foundation.Core.Helpers;
    using System.Windows;
    using System.Data.OleDb;

    public class BillingInstModel : BaseModel
    {
        public string Idbkey { get; set; }
        /// <summary>
        /// These backing fields are public, so writing them directly skips the notification; only
        /// the wrapping properties notify.
        /// </summary>
        public string _shortnamecn;
        public string Shortnamecn
        {
            get { return _shortnamecn; }
            set
            {

                if (_shortnamecn != value)
                {
                    _shortnamecn = value;
                    NotifyPropertyChanged("Shortnamecn");
                }
            }
        }

        public string instcode { get; set; }

        public string _quantity;
        public string Quantity
        {
            get { return _quantity; }
            set
            {

                if (_quantity != value)
                {
                    _quantity = value;
                    NotifyPropertyChanged("Quantity");
                }
            }
        }
        public string Createby { get; set; }

        public string ncdshortnamelist { get; set; }
        public string irsshortnamelist { get; set; }

        /// <summary>
        /// An auto-property serves as backing store here; its default is Visible, the enum's zero
        /// member.
        /// </summary>
        private Visibility _addVisibility { get; set; }
        public Visibility AddVisibility
        {
            get { return _addVisibility; }
            set
            {
                if (_addVisibility != value)
                {
                    _addVisibility = value;
                    NotifyPropertyChanged("AddVisibility");
                }
            }
        }

        private Visibility _minusVisibility { get; set; }
        public Visibility MinusVisibility
        {
            get { return _minusVisibility; }
            set
            {
                if (_minusVisibility != value)
                {
                    _minusVisibility = value;
                    NotifyPropertyChanged("MinusVisibility");
                }
            }
        }

        /// <summary>
        /// The brush starts from the parsed hex color. The setter compares references, so a new
        /// brush of the same color still notifies.
        /// </summary>
        private System.Windows.Media.SolidColorBrush tbBordBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#193D37"));

        public System.Windows.Media.SolidColorBrush TbBordBrush
        {
            get { return tbBordBrush; }
            set
            {
                if (tbBordBrush != value)
                {
                    tbBordBrush = value;
                    NotifyPropertyChanged("TbBordBrush");
                }
            }
        }

    }
}
