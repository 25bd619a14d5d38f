/*
 * Keeps one shared list of broker bill offers and raises PropertyChanged whenever that list is
 * replaced, so bound views can reload it.
 */
using RALMETEC.Bill.Plugin.Model;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace RALMETEC.Bill.Plugin.Bill
{
    public class DefaultOfferCollection : INotifyPropertyChanged
    {
        /// <summary>
        /// A shared instance, although the public constructor still allows separate ones; its list
        /// stays null until assigned.
        /// </summary>
        public static readonly DefaultOfferCollection Singleton = new DefaultOfferCollection();
        private ObservableCollection<RalmetecBrokerBillOffer> _defaultOfferList;
        public DefaultOfferCollection() {
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<RalmetecBrokerBillOffer> DefaultOfferList
        {
            get { return _defaultOfferList; }
            // Raises the event on every assignment, even of the same list; item adds and removes
            // are reported by the collection itself.
            set { _defaultOfferList = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(DefaultOfferList))); }
        }
    }
}
