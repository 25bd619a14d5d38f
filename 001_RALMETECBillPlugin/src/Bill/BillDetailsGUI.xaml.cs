/*
 * Backs a WPF user control that shows bill offers in three tabs, each with its own status code
 * ("0", "1" and "2"), plus a list of credit groupings. Offer pushes from the BillOfferHandler
 * singleton first prune stale detail entries. They then move onto the UI dispatcher, where the
 * matching offer is patched or dropped in the three observable lists and their id dictionaries
 * before refreshData runs. Credit-grouping pushes add, update or remove groups in
 * sourceCreDitGroupingModelList and then call UpdateCreDitGrouping. On Loaded, the control resets
 * its controls through a synchronous dispatcher call made from a worker thread, loads the
 * groupings and subscribes to MQ connection events. The three collection view sources used for the
 * tabs are fetched in the Initialized handler.
 */
using Atf.MQIII;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using Xceed.Wpf.DataGrid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RALMETEC.Bill.Plugin.Bill
{
	public partial class BillDetailsGUI : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Raised through NotifyPropertyChanged only by the SelectRalmetecBrokerBillOffer and
		/// GroupIndex setters; the other properties are plain accessors and raise nothing, so
		/// bindings to them won't see later changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Set to true on each Loaded event, before the data load is queued.
		/// </summary>
		private bool isclearCheck = false;

		private string offerid;

		private string bidid;

		private string acceptingbank;

		private string directbank;

		private string enddate;

		/// <summary>
		/// Fixed caption string with no setter.
		/// </summary>
		public string Title => "票仓";

		public string Offerid
		{
			get
			{
				return offerid;
			}
			set
			{
				offerid = value;
			}
		}

		public string BidId
		{
			get
			{
				return bidid;
			}
			set
			{
				bidid = value;
			}
		}

		/// <summary>
		/// Backed by btnvisibility, which starts Collapsed; LoadData copies it onto btnAdd, and
		/// Visible also hides the transaction and delete radios and the deal button, so it must be
		/// set before a load to affect it.
		/// </summary>
		public Visibility BtnAddVisibility
		{
			get
			{
				return btnvisibility;
			}
			set
			{
				btnvisibility = value;
			}
		}

		public string AcceptingBank
		{
			get
			{
				return acceptingbank;
			}
			set
			{
				acceptingbank = value;
			}
		}

		public string DirectBank
		{
			get
			{
				return directbank;
			}
			set
			{
				directbank = value;
			}
		}

		public string EndDate
		{
			get
			{
				return enddate;
			}
			set
			{
				enddate = value;
			}
		}

		public RalmetecBrokerBillOffer SelectRalmetecBrokerBillOffer
		{
			get
			{
				return this._selectRalmetecBrokerBillOffer;
			}
			set
			{
				// Compared with !=, so assigning the same offer again raises no notification.
				if (this._selectRalmetecBrokerBillOffer != value)
				{
					this._selectRalmetecBrokerBillOffer = value;
					// PropertyChanged listeners are notified first, then the virtual hook runs.
					this.NotifyPropertyChanged("SelectRalmetecBrokerBillOffer");
					this.OnPropertyChanged("SelectRalmetecBrokerBillOffer");
				}
			}
		}

		/// <summary>
		/// Writes to the public groupIndex field bypass this setter and raise no notification.
		/// </summary>
		public double GroupIndex
		{
			get
			{
				return this.groupIndex;
			}
			set
			{
				if (this.groupIndex != value)
				{
					this.groupIndex = value;
					this.NotifyPropertyChanged("GroupIndex");
				}
			}
		}

		public void NotifyPropertyChanged(string propertyName)
		{
			// Copying the delegate to a local means a handler removed by another thread between
			// the null check and the call cannot cause a null invocation.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// This is an empty hook for derived classes. It is called only by the
		/// SelectRalmetecBrokerBillOffer setter.
		/// </summary>
		public virtual void OnPropertyChanged(string propertyName)
		{
		}

		public BillDetailsGUI()
		{
			// The Xceed license key is assigned before InitializeComponent builds the XAML, which
			// holds the Xceed collection view sources fetched later.
			Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";
			this.InitializeComponent();
			base.Loaded += this.BillDetailsGUI_Loaded;
			// Grouping pushes can arrive on any thread, which is why OnCreDitGrouping wraps its
			// list changes in Dispatcher.Invoke.
			BillOfferHandler.Instance.OnCreDitGrouping += new Action<CreDitGroupingModel>(this.OnCreDitGrouping);
		}

		private void UserControl_Initialized(object sender, EventArgs e)
		{
			// Each tab's search object carries its status code ("0", "1" or "2"); the same codes
			// decide which Old*DetailsDic keeps a detail in Instance_OnBillOffer.
			this.Defaultpo.isAddOrganization = false;
			this.Defaultpo.Status = "0";
			this.Transpo.Status = "1";
			this.Deletepo.Status = "2";
			this.tabControl.SelectedIndex = 0;
			this.btnExport.Visibility = Visibility.Visible;
			this.btnDelete.Visibility = Visibility.Visible;
			this.btnDeal.Visibility = Visibility.Collapsed;
			this.btnRollback.Visibility = Visibility.Collapsed;
			BillOfferHandler.Instance.OnBillOffer += new Action<RalmetecBrokerBillOffer>(this.Instance_OnBillOffer);
			// FindResource throws when a key is missing, so these three resource keys must exist
			// in the control's XAML.
			this.itemCollectionViewSource = (DataGridCollectionViewSource)base.FindResource("DefaultOffers");
			this.TransitemCollectionViewSource = (DataGridCollectionViewSource)base.FindResource("TransOffers");
			this.DeleteitemCollectionViewSource = (DataGridCollectionViewSource)base.FindResource("DeleteOffers");
		}

		private void Instance_OnBillOffer(RalmetecBrokerBillOffer obj)
		{
			// Every offer push clears this flag, whatever its action.
			this.detailsToggleStatus = false;
			// A detail stays in an Old*DetailsDic only while its status still matches that
			// dictionary's tab; e.g. a detail with Status "1" is removed from OldDefaultDetailsDic
			// but kept in OldTransDetailsDic. This pruning runs on the calling thread, before any
			// UI work is queued.
			if (obj.OfferDetails != null && obj.OfferDetails.Count > 0)
			{
				foreach (RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail in obj.OfferDetails)
				{
					string id = ralmetecBrokerBillOfferdetail.Id;
					if (this.OldDefaultDetailsDic.ContainsKey(id) && !"0".Equals(ralmetecBrokerBillOfferdetail.Status))
					{
						this.OldDefaultDetailsDic.Remove(id);
					}
					if (this.OldTransDetailsDic.ContainsKey(id) && !"1".Equals(ralmetecBrokerBillOfferdetail.Status))
					{
						this.OldTransDetailsDic.Remove(id);
					}
					if (this.OldDeleteDetailsDic.ContainsKey(id) && !"2".Equals(ralmetecBrokerBillOfferdetail.Status))
					{
						this.OldDeleteDetailsDic.Remove(id);
					}
				}
			}
			// The work hops to a pool thread, posts through a dispatcher synchronization context
			// and then calls BeginInvoke on this control's dispatcher, so the list changes below
			// run later on the UI thread and the caller never waits for them.
			ThreadPool.QueueUserWorkItem(delegate (object a)
			{
				SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
				SynchronizationContext.Current.Post(delegate (object pl)
				{
					this.Dispatcher.BeginInvoke(new Action(delegate ()
					{
						bool flag = false;
						// refreshData gets true only when both the transaction radio and the "my
						// deal" box are checked; true.Equals compares with the nullable IsChecked,
						// so null counts as false.
						if (true.Equals(this.rbTransaction.IsChecked) && true.Equals(this.cbMyDeal.IsChecked))
						{
							flag = true;
						}
						// Action "1" patches the first transaction offer with the same Id in
						// place, copying only bank, trader, broker and opponent fields; no list
						// membership changes.
						if (obj.Action == "1")
						{
							foreach (RalmetecBrokerBillOffer offer in this.TransOfferList)
							{
								if (offer.Id == obj.Id)
								{
									offer.Bankcode = obj.Bankcode;
									offer.Trader = obj.Trader;
									offer.Brokername = obj.Brokername;
									offer.Opponentbank = obj.Opponentbank;
									offer.Opponent = obj.Opponent;
									offer.Opponentbroker = obj.Opponentbroker;
									break;
								}
							}
						}
						else
						{
							// Any other action removes the offer from all three tab lists. Only
							// the first match per list is removed, and the id dictionary entry is
							// dropped only when a list match was found.
							List<RalmetecBrokerBillOffer> list = (from o in this.TransOfferList
															 where o.Id.Equals(obj.Id)
															 select o).ToList<RalmetecBrokerBillOffer>();
							if (list != null && list.Count > 0)
							{
								this.TransOfferList.Remove(list.First<RalmetecBrokerBillOffer>());
								if (this.TransOfferDic.ContainsKey(obj.Id))
								{
									this.TransOfferDic.Remove(obj.Id);
								}
							}
							List<RalmetecBrokerBillOffer> list2 = (from o in this.DeleteOfferList
															  where o.Id.Equals(obj.Id)
															  select o).ToList<RalmetecBrokerBillOffer>();
							if (list2 != null && list2.Count > 0)
							{
								this.DeleteOfferList.Remove(list2.First<RalmetecBrokerBillOffer>());
								if (this.DeleteOfferDic.ContainsKey(obj.Id))
								{
									this.DeleteOfferDic.Remove(obj.Id);
								}
							}
							List<RalmetecBrokerBillOffer> list3 = (from o in this.DefaultOfferList
															  where o.Id.Equals(obj.Id)
															  select o).ToList<RalmetecBrokerBillOffer>();
							if (list3 != null && list3.Count > 0)
							{
								this.DefaultOfferList.Remove(list3.First<RalmetecBrokerBillOffer>());
								if (this.DefaultOfferDic.ContainsKey(obj.Id))
								{
									this.DefaultOfferDic.Remove(obj.Id);
								}
							}
						}
						// Runs after either branch, on the UI thread.
						this.refreshData(flag);
					}), new object[0]);
				}, null);
			});
		}

		/// <summary>
		/// Ignores the table and refreshes with the "my deal" filter off.
		/// </summary>
		private void Instance_OnOffer(DataTable obj)
		{
			this.refreshData(false);
		}

		private void BillDetailsGUI_Loaded(object sender, RoutedEventArgs e)
		{
			this.isclearCheck = true;
			// Zero delay means LoadData skips its sleep.
			this.LoadData(0);
			this.LoadCreditGroupingData();
			ThreadPool.QueueUserWorkItem(delegate (object o)
			{
				// Subscription happens on a pool thread, after the data load has been queued.
				MQIIIManager.Instance.MQConnectionEvent += new MQIIIManager.OnMQConnectionEventDelegate(this.Instance_MQConnectionEvent);
			});
		}

		/// <summary>
		/// delay is in milliseconds and blocks only the pool thread; zero or below skips the sleep.
		/// </summary>
		public void LoadData(int delay)
		{
			ThreadPool.QueueUserWorkItem(delegate (object o)
			{
				// Runs on the pool thread, before the dispatcher call below.
				this.Defaultpo.isAddOrganization = false;
				if (delay > 0)
				{
					Thread.Sleep(delay);
				}
				// Invoke is synchronous, so the pool thread waits until the UI reset and
				// refreshData finish.
				this.Dispatcher.Invoke(delegate ()
				{
					// Every load returns to the bill-offer radio and tab 0, whatever view was
					// showing before.
					this.rbBillOffer.IsChecked = true;
					this.tabControl.SelectedIndex = 0;
					this.btnExport.Visibility = Visibility.Visible;
					this.btnDelete.Visibility = Visibility.Visible;
					this.btnDeal.Visibility = Visibility.Visible;
					this.btnAdd.Visibility = this.btnvisibility;
					// A Visible btnvisibility shows btnAdd and hides the transaction and delete
					// radios; it also hides the deal button, overriding the Visible set just
					// above.
					if (this.btnvisibility == Visibility.Visible)
					{
						this.rbTransaction.Visibility = Visibility.Collapsed;
						this.rbDelete.Visibility = Visibility.Collapsed;
						this.btnDeal.Visibility = Visibility.Collapsed;
					}
					this.btnDeal.Content = "成交";
					this.btnRollback.Visibility = Visibility.Collapsed;
					if (this.rbTransaction.IsChecked.Value)
					{
						this.cbMyDeal.Visibility = Visibility.Visible;
						this.btnEdit.Visibility = Visibility.Visible;
					}
					else
					{
						this.cbMyDeal.Visibility = Visibility.Collapsed;
						this.btnEdit.Visibility = Visibility.Collapsed;
					}
					// Data and controls are cleared before status is set and refreshData runs, so
					// the refresh starts from empty state.
					this.clearData();
					this.clearControl();
					this.status = true;
					bool flag = false;
					// Same rule as in Instance_OnBillOffer, with extra null checks on the two
					// controls.
					if (this.rbTransaction != null && true.Equals(this.rbTransaction.IsChecked) && this.cbMyDeal != null && true.Equals(this.cbMyDeal.IsChecked))
					{
						flag = true;
					}
					this.refreshData(flag);
				});
			});
		}

		private void OnCreDitGrouping(CreDitGroupingModel creDit)
		{
			// A null model is ignored entirely; any non-null one, even with an unknown action,
			// ends with UpdateCreDitGrouping.
			if (creDit != null)
			{
				string action = creDit.Action;
				// Action "1" adds, "2" and "4" update, "3" removes; other values change nothing.
				if (!(action == "1"))
				{
					if (!(action == "2") && !(action == "4"))
					{
						if (action == "3")
						{
							this.Dispatcher.Invoke(delegate ()
							{
								// Remembers the selected group before removal, so the selection
								// can be restored by GroupId rather than by position.
								CreDitGroupingModel creDitGroupingModel3 = new CreDitGroupingModel();
								if (this.lbCreditGrouping.SelectedIndex != -1)
								{
									if ((this.lbCreditGrouping.SelectedItem as ListBoxItem).DataContext is CreDitGroupingModel creDitGroupingModel2)
									{
										creDitGroupingModel3 = creDitGroupingModel2;
									}
								}
								// FirstOrDefault yields null when no group matches, and
								// Remove(null) on the collection then removes nothing.
								this.sourceCreDitGroupingModelList.Remove((from o in this.sourceCreDitGroupingModelList
																		   where o.GroupId == creDit.GroupId
																		   select o).FirstOrDefault<CreDitGroupingModel>());
								// num ends as the position of the remembered group in the shrunken
								// list; e.g. with groups A, B, C, C selected and B removed, num is
								// 1. This relies on the list box showing groups in the order of
								// sourceCreDitGroupingModelList.
								int num = -1;
								bool flag = false;
								foreach (CreDitGroupingModel creDitGroupingModel in this.sourceCreDitGroupingModelList)
								{
									num++;
									if (creDitGroupingModel.GroupId == creDitGroupingModel3.GroupId)
									{
										this.lbCreditGrouping.SelectedIndex = num;
										flag = true;
										break;
									}
								}
								if (flag)
								{
									this.lbCreditGrouping.SelectedIndex = num;
									return;
								}
								// Reached when nothing was selected or the selected group was the
								// one removed, leaving no selection.
								this.lbCreditGrouping.SelectedIndex = -1;
							});
						}
					}
					else
					{
						this.Dispatcher.Invoke(delegate ()
						{
							// Only the first group with a matching GroupId is updated; its
							// organization list is replaced by the pushed model's list, not
							// merged.
							foreach (CreDitGroupingModel creDitGroupingModel2 in this.sourceCreDitGroupingModelList)
							{
								if (creDitGroupingModel2.GroupId == creDit.GroupId)
								{
									creDitGroupingModel2.GroupName = creDit.GroupName;
									creDitGroupingModel2.OrganizationInfoList = creDit.OrganizationInfoList;
									break;
								}
							}
						});
					}
				}
				else
				{
					this.Dispatcher.Invoke(delegate ()
					{
						// Duplicate adds are skipped; GroupIndex is one-based, so with three
						// groups present the new one gets 4.
						if (!this.sourceCreDitGroupingModelList.Any((CreDitGroupingModel o) => o.GroupId == creDit.GroupId))
						{
							creDit.GroupIndex = this.sourceCreDitGroupingModelList.Count + 1;
							this.sourceCreDitGroupingModelList.Add(creDit);
						}
					});
				}
				// Runs after whichever synchronous Invoke above has completed.
				this.UpdateCreDitGrouping();
			}
		}

		private void LoadCreditGroupingData()
		{
			ThreadPool.QueueUserWorkItem(delegate (object o)
			{
				// The fetch runs on a pool thread so the UI is not blocked.
				List<CreDitGroupingModel> creDitGroupingInfo = BillOfferHandler.Instance.GetCreDitGroupingInfo();
				// Replaces the whole collection with a new one built from the fetched list.
				this.sourceCreDitGroupingModelList = new ObservableCollection<CreDitGroupingModel>(creDitGroupingInfo);
				this.UpdateCreDitGrouping();
			});
		}

		/// <summary>
		/// Starts at -1, the value ListBox.SelectedIndex uses for no selection.
		/// </summary>
		private int creditGroupingIndex = -1;

		private Visibility btnvisibility = Visibility.Collapsed;

		private List<RalmetecBrokerBillOffer> DefaultList = new List<RalmetecBrokerBillOffer>();

		private List<RalmetecBrokerBillOffer> Translist = new List<RalmetecBrokerBillOffer>();

		private List<RalmetecBrokerBillOffer> Deletelist = new List<RalmetecBrokerBillOffer>();

		/// <summary>
		/// Each tab has a matching set of fields: an observable list, an id-keyed offer dictionary,
		/// Old dictionaries for offers and details, drawee quantity totals and a drawee detail
		/// dictionary. Instance_OnBillOffer keeps each tab's list and id dictionary in step when it
		/// removes an offer.
		/// </summary>
		private ObservableCollection<RalmetecBrokerBillOffer> DefaultOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();

		private Dictionary<string, RalmetecBrokerBillOffer> DefaultOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();

		private Dictionary<string, RalmetecBrokerBillOffer> OldDefaultOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();

		private Dictionary<string, RalmetecBrokerBillOfferdetail> OldDefaultDetailsDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();

		private ObservableCollection<RalmetecBrokerBillOffer> TransOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();

		private Dictionary<string, RalmetecBrokerBillOffer> TransOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();

		private Dictionary<string, RalmetecBrokerBillOffer> OldTransOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();

		private Dictionary<string, RalmetecBrokerBillOfferdetail> OldTransDetailsDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();

		private ObservableCollection<RalmetecBrokerBillOffer> DeleteOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();

		private Dictionary<string, RalmetecBrokerBillOffer> DeleteOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();

		private Dictionary<string, RalmetecBrokerBillOffer> OldDeleteOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();

		private Dictionary<string, RalmetecBrokerBillOfferdetail> OldDeleteDetailsDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();

		private RalmetecBrokerBillOffer _selectRalmetecBrokerBillOffer;

		/// <summary>
		/// Status codes for these three are assigned in UserControl_Initialized.
		/// </summary>
		private searchOfferDetailsPo Defaultpo = new searchOfferDetailsPo();

		private searchOfferDetailsPo Transpo = new searchOfferDetailsPo();

		private searchOfferDetailsPo Deletepo = new searchOfferDetailsPo();

		/// <summary>
		/// Totals are held as decimal, so summed amounts carry no binary rounding.
		/// </summary>
		private Dictionary<string, decimal> draweeSumQty = new Dictionary<string, decimal>();

		private Dictionary<string, decimal> TransdraweeSumQty = new Dictionary<string, decimal>();

		private Dictionary<string, decimal> DeletedraweeSumQty = new Dictionary<string, decimal>();

		private Dictionary<string, RalmetecBrokerBillOfferdetail> DraweeSumListDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();

		private Dictionary<string, RalmetecBrokerBillOfferdetail> TransDraweeSumListDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();

		private Dictionary<string, RalmetecBrokerBillOfferdetail> DeleteDraweeSumListDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();

		private List<RalmetecBrokerBillOfferdetail> DraweeSumList;

		private List<RalmetecBrokerBillOfferdetail> TransDraweeSumList;

		private List<RalmetecBrokerBillOfferdetail> DeleteDraweeSumList;

		/// <summary>
		/// Public field behind GroupIndex; writing it directly skips the change notification.
		/// </summary>
		public double groupIndex;

		private ObservableCollection<CreDitGroupingModel> creDitGroupingModelList = new ObservableCollection<CreDitGroupingModel>();

		/// <summary>
		/// Source for the grouping list, replaced whole by LoadCreditGroupingData and edited in
		/// place by OnCreDitGrouping.
		/// </summary>
		private ObservableCollection<CreDitGroupingModel> sourceCreDitGroupingModelList = new ObservableCollection<CreDitGroupingModel>();

		private ObservableCollection<OrganizationInfoModel> organizationInfoModel = new ObservableCollection<OrganizationInfoModel>();

		private bool TextChangeFlag = false;

		private bool TbDirectBankFlag = false;

		private bool TbDrawerFlag = false;

		private bool shieldHeaderCheck = false;

		private bool shieldCellCheck = false;

		/// <summary>
		/// Matches one character: a CJK ideograph in the range 一 to 龥, an ASCII letter or digit, or
		/// whitespace.
		/// </summary>
		private Regex rg = new Regex("[一-龥a-zA-Z0-9\\s]");

		private string excelName = "";

		private List<RalmetecBrokerBillOffer> btnDeleteList = new List<RalmetecBrokerBillOffer>();

		private List<RalmetecBrokerBillOffer> btnDeallist = new List<RalmetecBrokerBillOffer>();

		private List<RalmetecBrokerBillOffer> RollbackList = new List<RalmetecBrokerBillOffer>();

		/// <summary>
		/// Starts true and is cleared by every offer push.
		/// </summary>
		private bool detailsToggleStatus = true;

		private bool status;

		private bool rbStatus;

		private DateTimeFormatInfo dtFormat = new DateTimeFormatInfo();

		/// <summary>
		/// Filled from the DefaultOffers, TransOffers and DeleteOffers resources in
		/// UserControl_Initialized; null until then.
		/// </summary>
		private DataGridCollectionViewSource itemCollectionViewSource;

		private DataGridCollectionViewSource TransitemCollectionViewSource;

		private DataGridCollectionViewSource DeleteitemCollectionViewSource;
	}
}
