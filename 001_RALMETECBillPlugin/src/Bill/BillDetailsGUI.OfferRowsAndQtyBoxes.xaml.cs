/*
 * Turns two data tables, one of offers and one of their detail rows, into offer models for
 * whichever of the three tabs (open offers, transactions, deletions) is checked. It also keeps the
 * qty-range filter boxes in step with the queries behind those tabs. Both converters first empty
 * the checked tab's list and Id lookup, then join each offer row to its detail rows by Offerid,
 * map codes to display text through BillOfferHandler's dictionaries, and register each offer in
 * that tab's list and lookup the first time its Id appears. toOfferPo also reuses a model already
 * registered for a repeated Id and, on the open-offer tab only, filters detail rows by the chosen
 * organisations. The qty boxes accept typed digits only, copy their text into the start and end of
 * all three query objects, and call refreshData on Enter when both boxes are filled or both are
 * empty.
 */
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame;
using RALMETEC.Frame.Controls;
using RALMETEC.Frame.Utils.P.ProtoBuffer;
using RALMETEC.Common.Model.M;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RALMETEC.Bill.Plugin.Model;
using System.Text.RegularExpressions;
using RALMETEC.Common.P.ProtoBuffer.Collections;
using Ats.Foundation.Mo;
using NPOI.HSSF.Util;
using System.ComponentModel;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// BillDetailsGUI.xaml 的交互逻辑
    /// </summary>
    public partial class BillDetailsGUI : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds offer models for the checked tab and returns only those newly registered in that
        /// tab's list and lookup during this call. Offer rows with no detail rows are skipped on
        /// every tab. On the open-offer tab, offers whose detail rows all fail the organisation
        /// filter are skipped as well. Each returned model is also appended to the tab's own list,
        /// so the caller gets the new rows while the tab keeps the full set.
        /// </summary>
        private List<RalmetecBrokerBillOffer> toOfferPo(System.Data.DataTable dtOffer, System.Data.DataTable dtDetails)
        {
            #region 要约清空
            // Only the checked tab's store is emptied; the other two tabs keep their offers.
            // IsChecked.Value requires each radio button to hold true or false here, not null.
            if (rbBillOffer.IsChecked.Value)
            {
                // List and lookup are cleared together so that every Id in the lookup has a
                // matching model in the list, which the reuse step below depends on.
                if (DefaultOfferList != null && DefaultOfferDic != null)
                {
                    DefaultOfferList.Clear();
                    DefaultOfferDic.Clear();
                }
            }
            else if (rbTransaction.IsChecked.Value)
            {
                if (TransOfferList != null && TransOfferDic != null)
                {
                    TransOfferList.Clear();
                    TransOfferDic.Clear();
                }
            }
            else if (rbDelete.IsChecked.Value)
            {
                if (DeleteOfferList != null && DeleteOfferDic != null)
                {
                    DeleteOfferList.Clear();
                    DeleteOfferDic.Clear();
                }
            }
            #endregion

            #region 要约处理
            // Placeholder text used for blank display fields: bank names, bank code, quantity
            // unit, remark, and a maturity that has no mapped code.
            string emptyString = "--";
            List<RalmetecBrokerBillOffer> tmpList = new List<RalmetecBrokerBillOffer>();
            if (dtOffer.Rows.Count > 0)
            {
                foreach (System.Data.DataRow dr in dtOffer.Rows)
                {
                    // Collects this offer's detail rows with a DataTable filter expression. Single
                    // quotes in the Id are doubled so the value stays one string literal; for
                    // example the Id a'b becomes the filter Offerid = 'a''b'.
                    System.Data.DataRow[] offerDetilsDr = dtDetails.Select(string.Format("Offerid = '{0}'", dr["Id"].ToString().Replace("'", "''")));
                    // An offer row with no detail rows produces no model at all, whichever tab is
                    // checked.
                    if (offerDetilsDr.Length > 0)
                    {
                        RalmetecBrokerBillOffer offermodel = null;
                        // Looks for a model already registered under this Id on the checked tab.
                        // Because the store was cleared at the start, a hit means the same Id
                        // occurred earlier in dtOffer, and that earlier model is refilled in place
                        // instead of creating a second one.
                        if (rbBillOffer.IsChecked.Value)
                        {
                            if (DefaultOfferDic.ContainsKey(dr["Id"].ToString()))
                            {
                                // The lookup confirms the Id, but the model taken is the first
                                // list entry with that Id. If the list holds none, a new model is
                                // made instead.
                                List<RalmetecBrokerBillOffer> shownOffers = DefaultOfferList.Where(o => o.Id.Equals(dr["Id"].ToString())).ToList<RalmetecBrokerBillOffer>();
                                if (shownOffers != null && shownOffers.Count > 0)
                                {
                                    offermodel = shownOffers.First();
                                }
                                else
                                {
                                    offermodel = new RalmetecBrokerBillOffer();
                                }
                            }
                            else
                            {
                                offermodel = new RalmetecBrokerBillOffer();
                            }
                        }
                        else if (rbTransaction.IsChecked.Value)
                        {
                            // Same reuse rule, applied to the transaction tab's list and lookup.
                            if (TransOfferDic.ContainsKey(dr["Id"].ToString()))
                            {
                                List<RalmetecBrokerBillOffer> shownOffers = TransOfferList.Where(o => o.Id.Equals(dr["Id"].ToString())).ToList<RalmetecBrokerBillOffer>();
                                if (shownOffers != null && shownOffers.Count > 0)
                                {
                                    offermodel = shownOffers.First();
                                }
                                else
                                {
                                    offermodel = new RalmetecBrokerBillOffer();
                                }
                            }
                            else
                            {
                                offermodel = new RalmetecBrokerBillOffer();
                            }
                        }
                        else if (rbDelete.IsChecked.Value)
                        {
                            // Same reuse rule, applied to the deletion tab's list and lookup.
                            if (DeleteOfferDic.ContainsKey(dr["Id"].ToString()))
                            {
                                List<RalmetecBrokerBillOffer> shownOffers = DeleteOfferList.Where(o => o.Id.Equals(dr["Id"].ToString())).ToList<RalmetecBrokerBillOffer>();
                                if (shownOffers != null && shownOffers.Count > 0)
                                {
                                    offermodel = shownOffers.First();
                                }
                                else
                                {
                                    offermodel = new RalmetecBrokerBillOffer();
                                }
                            }
                            else
                            {
                                offermodel = new RalmetecBrokerBillOffer();
                            }
                        }
                        else
                        {
                            // With no tab checked, every row gets a fresh model and nothing is
                            // registered further down.
                            offermodel = new RalmetecBrokerBillOffer();
                        }

                        // Fields are overwritten from the current row. On a reused model, the
                        // fields set only conditionally below (the two bank texts and the CpOfr
                        // and CpBid pairs) can keep values left from the earlier row with the same
                        // Id.
                        offermodel.Id = dr["Id"].ToString();
                        offermodel.Side = dr["Side"].ToString();
                        offermodel.Priority = dr["Priority"].ToString();

                        #region 期限多选
                        // Acceptbank holds comma-separated codes that are mapped one by one
                        // through bankDic and joined again with commas. Codes missing from the
                        // dictionary are dropped; for example codes A,B,C where only A and C are
                        // known give the text for A, a comma, and the text for C.
                        if (!string.IsNullOrEmpty(dr["Acceptbank"].ToString()))
                        {
                            string[] nums = dr["Acceptbank"].ToString().Split(',');
                            if (nums != null && nums.Length > 0)
                            {
                                string res = "";
                                for (int i = 0; i < nums.Length; i++)
                                {
                                    string value = "";
                                    if (BillOfferHandler.Instance.bankDic.TryGetValue(nums[i], out value))
                                    {
                                        res += value + ",";
                                    }
                                }
                                // If no code mapped, Acceptbank is not assigned here and keeps
                                // whatever the model already held.
                                if (!string.IsNullOrEmpty(res))
                                {
                                    // Substring drops the trailing comma left after the last
                                    // mapped value.
                                    offermodel.Acceptbank = res.Substring(0, res.Length - 1);
                                }
                            }
                        }
                        else
                        {
                            // An empty source is copied as it is, so Acceptbank becomes an empty
                            // string rather than the placeholder.
                            offermodel.Acceptbank = dr["Acceptbank"].ToString();
                        }

                        // Directbank follows the same code-to-text mapping as Acceptbank, with the
                        // same handling of unmapped codes and of an empty value.
                        if (!string.IsNullOrEmpty(dr["Directbank"].ToString()))
                        {
                            string[] nums = dr["Directbank"].ToString().Split(',');
                            if (nums != null && nums.Length > 0)
                            {
                                string res = "";
                                for (int i = 0; i < nums.Length; i++)
                                {
                                    string value = "";
                                    if (BillOfferHandler.Instance.bankDic.TryGetValue(nums[i], out value))
                                    {
                                        res += value + ",";
                                    }
                                }
                                if (!string.IsNullOrEmpty(res))
                                {
                                    offermodel.Directbank = res.Substring(0, res.Length - 1);
                                }
                            }
                        }
                        else
                        {
                            offermodel.Directbank = dr["Directbank"].ToString();
                        }
                        // Maturity codes map through monthUpperDic instead. Unlike the bank
                        // fields, both an empty source and a list with no mapped code fall back to
                        // the placeholder, so this field is always set.
                        if (!string.IsNullOrEmpty(dr["Maturitydate"].ToString()))
                        {
                            string[] nums = dr["Maturitydate"].ToString().Split(',');
                            if (nums != null && nums.Length > 0)
                            {
                                string res = "";
                                for (int i = 0; i < nums.Length; i++)
                                {
                                    string value = "";
                                    if (BillOfferHandler.Instance.monthUpperDic.TryGetValue(nums[i], out value))
                                    {
                                        res += value + ",";
                                    }
                                }
                                if (!string.IsNullOrEmpty(res))
                                {
                                    offermodel.Maturitydate = res.Substring(0, res.Length - 1);
                                }
                                else
                                {
                                    offermodel.Maturitydate = emptyString;
                                }
                            }
                        }
                        else
                        {
                            offermodel.Maturitydate = emptyString;
                        }
                        #endregion
                        offermodel.Maturitydate2 = dr["Maturitydate2"].ToString();
                        offermodel.AcceptbankName = dr["AcceptbankName"].ToString();
                        // A blank or whitespace-only accepting bank name is shown as the
                        // placeholder.
                        offermodel.AcceptbankName = string.IsNullOrWhiteSpace(offermodel.AcceptbankName) ? emptyString : offermodel.AcceptbankName;
                        offermodel.DirectbankName = dr["DirectbankName"].ToString();
                        // The same placeholder rule applies to the discounting bank name.
                        offermodel.DirectbankName = string.IsNullOrWhiteSpace(offermodel.DirectbankName) ? emptyString : offermodel.DirectbankName;
                        offermodel.Qty = dr["Qty"].ToString();
                        offermodel.Unit = dr["Unit"].ToString();
                        offermodel.Price = dr["Price"].ToString();
                        offermodel.Bankid = dr["Bankid"].ToString();
                        offermodel.Bankcode = dr["Bankcode"].ToString();
                        // Only the model's Bankcode gets the placeholder; the counterparty pairs
                        // below read the raw column, so a blank code there stays blank and
                        // suppresses its pair.
                        offermodel.Bankcode = string.IsNullOrWhiteSpace(offermodel.Bankcode) ? emptyString : offermodel.Bankcode;
                        offermodel.Brokerid = dr["Brokerid"].ToString();
                        offermodel.Brokername = dr["Brokername"].ToString();
                        offermodel.Status = dr["Status"].ToString();
                        offermodel.Detailsflag = dr["Detailsflag"].ToString();
                        offermodel.Companyid = dr["Companyid"].ToString();
                        offermodel.Terminal = dr["Terminal"].ToString();
                        offermodel.Createtime = dr["Createtime"].ToString();
                        offermodel.Updatetime = dr["Updatetime"].ToString();
                        offermodel.Closeby = dr["Closeby"].ToString();
                        offermodel.Brokerip = dr["Brokerip"].ToString();
                        offermodel.QtyUnit = dr["QtyUnit"].ToString();
                        // A blank quantity unit is shown as the placeholder.
                        offermodel.QtyUnit = string.IsNullOrWhiteSpace(offermodel.QtyUnit) ? emptyString : offermodel.QtyUnit;


                        offermodel.Opponent = dr["Opponent"].ToString();
                        offermodel.Opponentbank = dr["Opponentbank"].ToString();
                        offermodel.Opponentbroker = dr["Opponentbroker"].ToString();
                        // Side decides which party fills the bid and offer columns. For a Bid, the
                        // opponent goes on the offer side and this row's own bank and trader on
                        // the bid side. Each pair is written as bank.trader, for example bank code
                        // B1 and trader T1 give B1.T1, and it is set only when both parts are
                        // non-empty.
                        if ("Bid".Equals(offermodel.Side))
                        {
                            if (dr["Opponentbank"].ToString() != "" && dr["Opponent"].ToString() != "")
                            {
                                offermodel.CpOfr = dr["Opponentbank"].ToString() + "." + dr["Opponent"].ToString();
                            }
                            // The broker columns swap the same way: for a Bid, the opponent's
                            // broker belongs to the offer side and this row's broker to the bid
                            // side.
                            offermodel.BrokerO = dr["Opponentbroker"].ToString();
                            offermodel.BrokerB = dr["Brokername"].ToString();
                            if (dr["Bankcode"].ToString() != "" && dr["Trader"].ToString() != "")
                            {
                                offermodel.CpBid = dr["Bankcode"].ToString() + "." + dr["Trader"].ToString();
                            }
                        }
                        else
                        {
                            // Any Side other than exactly Bid, including a blank value or
                            // different casing, takes this branch and reverses the roles.
                            if (dr["Bankcode"].ToString() != "" && dr["Trader"].ToString() != "")
                            {
                                offermodel.CpOfr = dr["Bankcode"].ToString() + "." + dr["Trader"].ToString();
                            }
                            if (dr["Opponentbank"].ToString() != "" && dr["Opponent"].ToString() != "")
                            {
                                offermodel.CpBid = dr["Opponentbank"].ToString() + "." + dr["Opponent"].ToString();
                            }
                            offermodel.BrokerO = dr["Brokername"].ToString();
                            offermodel.BrokerB = dr["Opponentbroker"].ToString();
                        }
                        offermodel.Trader = dr["Trader"].ToString();
                        offermodel.Remark = dr["Remark"].ToString();
                        offermodel.Speed = dr["Speed"].ToString();
                        // A blank remark is shown as the placeholder, after the raw value was read
                        // above.
                        offermodel.Remark = string.IsNullOrWhiteSpace(offermodel.Remark) ? emptyString : offermodel.Remark;
                        // PriceNum mirrors Price; an empty price stays an empty string.
                        if (!string.IsNullOrEmpty(offermodel.Price))
                        {
                            offermodel.PriceNum = offermodel.Price;
                        }
                        else
                        {
                            offermodel.PriceNum = "";
                        }
                        #region 要约详情
                        // The detail models go into an ObservableCollection, which raises change
                        // notifications when items are later added or removed.
                        ObservableCollection<RalmetecBrokerBillOfferdetail> details = new ObservableCollection<RalmetecBrokerBillOfferdetail>();
                        // Every rebuilt offer starts collapsed, including a reused one.
                        offermodel.IsExpanded = false;
                        int exportCount = 0;
                        foreach (System.Data.DataRow item in offerDetilsDr)
                        {
                            RalmetecBrokerBillOfferdetail detailsmodel = new RalmetecBrokerBillOfferdetail();
                            detailsmodel.Id = item["Id"].ToString();
                            detailsmodel.Offerid = item["Offerid"].ToString();
                            detailsmodel.Billid = item["Billid"].ToString();
                            // Issue and maturity dates are converted from the column text through
                            // DateTimeHelper.
                            detailsmodel.Issuedate = DateTimeHelper.Instance.ToDateTime(item["Issuedate"].ToString());
                            detailsmodel.Acceptbank = item["Acceptbank"].ToString();
                            detailsmodel.Directbank = item["Directbank"].ToString();
                            detailsmodel.Acceptbankid = item["Acceptbankid"].ToString();
                            detailsmodel.Directbankid = item["Directbankid"].ToString();
                            detailsmodel.Maturitydate = DateTimeHelper.Instance.ToDateTime(item["Maturitydate"].ToString());
                            detailsmodel.Drawee = item["Drawee"].ToString();
                            detailsmodel.Payee = item["Payee"].ToString();
                            detailsmodel.Draweeinstid = item["Draweeinstid"].ToString();
                            detailsmodel.Payeeinstid = item["Payeeinstid"].ToString();
                            detailsmodel.Acceptbanknum = item["Acceptbanknum"].ToString();
                            detailsmodel.Directbanknum = item["Directbanknum"].ToString();
                            detailsmodel.Adjust = item["Adjust"].ToString();
                            detailsmodel.Subscribe = item["Subscribe"].ToString();
                            // The subscribe marker is hidden when the column is blank, whitespace
                            // or exactly 0, and shown for any other text, for example 1 or even
                            // 0.0.
                            if (item["Subscribe"] == null || item["Subscribe"].ToString().Trim() == ""
                                || item["Subscribe"].ToString() == "0")
                            {
                                detailsmodel.IsSubscribe = Visibility.Collapsed;
                            }
                            else
                            {
                                detailsmodel.IsSubscribe = Visibility.Visible;
                            }
                            detailsmodel.Pay = item["Pay"].ToString();
                            // A Profit that does not parse as a decimal, including an empty one,
                            // leaves the value at zero.
                            decimal profit = 0;
                            decimal.TryParse(item["Profit"].ToString(), out profit);
                            detailsmodel.Profit = profit;
                            detailsmodel.Qty = item["Qty"].ToString();
                            detailsmodel.Brokerid = item["Brokerid"].ToString();
                            detailsmodel.Brokername = item["Brokername"].ToString();
                            detailsmodel.Status = item["Status"].ToString();
                            detailsmodel.Companyid = item["Companyid"].ToString();
                            detailsmodel.Terminal = item["Terminal"].ToString();
                            detailsmodel.Createtime = item["Createtime"].ToString();
                            detailsmodel.Updatetime = item["Updatetime"].ToString();
                            detailsmodel.Closeby = item["Closeby"].ToString();
                            detailsmodel.Brokerip = item["Brokerip"].ToString();
                            detailsmodel.Acceptbanktype = item["Acceptbanktype"].ToString();
                            detailsmodel.Directbanktype = item["Directbanktype"].ToString();
                            // No detail row starts out selected for export.
                            detailsmodel.IsToExport = false;
                            // QtyCal must hold a decimal; decimal.Parse throws otherwise, which
                            // ends the whole conversion with the store already cleared.
                            detailsmodel.QtyNum = decimal.Parse(item["QtyCal"].ToString());
                            // The organisation filter runs only on the open-offer tab and only
                            // when Defaultpo.isAddOrganization is set; in every other case all
                            // detail rows are kept.
                            if (rbBillOffer.IsChecked.Value)
                            {
                                #region 机构筛选
                                if (Defaultpo.isAddOrganization)
                                {
                                    // With the flag on and no organisations listed, no detail row
                                    // is kept, so the offer is dropped further down.
                                    if (Defaultpo.BankNames != null && Defaultpo.BankNames.Count > 0)
                                    {
                                        foreach (OrganizationInfoModel obj in Defaultpo.BankNames)
                                        {
                                            #region
                                            // Cuts the organisation name just after its first 银行,
                                            // so only its bank part is compared; a name without 银行
                                            // is used whole.
                                            string obName = obj.OrganizationName;
                                            if (!string.IsNullOrWhiteSpace(obj.OrganizationName))
                                            {
                                                int index = obj.OrganizationName.IndexOf("银行");
                                                if (index != -1)
                                                {
                                                    obName = obj.OrganizationName.Substring(0, index) + "银行";
                                                }
                                            }
                                            // A detail row with a blank Acceptbank never matches
                                            // any organisation and is dropped under this filter.
                                            if (!string.IsNullOrWhiteSpace(obName) && !string.IsNullOrWhiteSpace(detailsmodel.Acceptbank))
                                            {
                                                // When the accepting bank contains 银行, its text up
                                                // to and including the first 银行 must equal the cut
                                                // organisation name or appear in its short names or
                                                // full name. For example an organisation P银行Q and an
                                                // accepting bank P银行R both reduce to P银行 and match.
                                                int acIndex = detailsmodel.Acceptbank.IndexOf("银行");
                                                if (acIndex != -1)
                                                {
                                                    string tmpAc = detailsmodel.Acceptbank.Substring(0, acIndex) + "银行";
                                                    if (tmpAc == obName || obj.ShortNames.Contains(tmpAc) || obj.OrganizationName.Contains(tmpAc))
                                                    {
                                                        // The first matching organisation adds the
                                                        // detail once, and the loop stops there.
                                                        details.Add(detailsmodel);
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    // Without 银行 in the accepting bank, it matches if it
                                                    // contains the full organisation name, or if
                                                    // InstBankHandler.IsContainBank accepts it against
                                                    // the organisation's short names.
                                                    if (detailsmodel.Acceptbank.Contains(obj.OrganizationName) || InstBankHandler.Instance.IsContainBank(obj.ShortNames, detailsmodel.Acceptbank))
                                                    {
                                                        details.Add(detailsmodel);
                                                        break;
                                                    }
                                                }
                                            }
                                            #endregion
                                        }
                                    }
                                }
                                else
                                {
                                    // Filter switched off, so every detail row is kept.
                                    details.Add(detailsmodel);
                                }
                                #endregion
                            }
                            else
                            {
                                // Transaction and deletion tabs keep every detail row.
                                details.Add(detailsmodel);
                            }
                            if (detailsmodel.IsToExport)
                            {
                                exportCount++;
                            }
                        }
                        #endregion
                        // SelectedAmount and IsAllCheck reset the selection state, so a reused
                        // model also loses any selection it had.
                        offermodel.OfferDetails = details;
                        offermodel.SelectedAmount = "0亿";
                        offermodel.IsAllCheck = false;
                        if (rbBillOffer.IsChecked.Value)
                        {
                            // Only the open-offer tab drops offers whose detail rows were all
                            // removed by the bank filter. The other tabs always keep the offer,
                            // since they skip that filter.
                            // A model reused for a repeated Id is already in the list and
                            // the lookup, so only a new one is added.
                            if (offermodel.OfferDetails != null && offermodel.OfferDetails.Count > 0 && !DefaultOfferDic.ContainsKey(offermodel.Id))
                            {
                                // tmpList receives the same model as the tab store, so the
                                // returned list holds only the offers registered by this call.
                                tmpList.Add(offermodel);
                                DefaultOfferList.Add(offermodel);
                                DefaultOfferDic.Add(offermodel.Id, offermodel);
                            }
                        }
                        else if (rbTransaction.IsChecked.Value)
                        {
                            // The transaction tab registers any new Id; no filter runs there, so
                            // the offer always has at least one detail row.
                            if (!TransOfferDic.ContainsKey(offermodel.Id))
                            {
                                tmpList.Add(offermodel);
                                TransOfferList.Add(offermodel);
                                TransOfferDic.Add(offermodel.Id, offermodel);
                            }
                        }
                        else if (rbDelete.IsChecked.Value)
                        {
                            // Same registration rule for the deletion tab.
                            if (!DeleteOfferDic.ContainsKey(offermodel.Id))
                            {
                                tmpList.Add(offermodel);
                                DeleteOfferList.Add(offermodel);
                                DeleteOfferDic.Add(offermodel.Id, offermodel);
                            }
                        }
                    }
                }
            }

            #endregion
            // An empty dtOffer, or one whose offers all lack detail rows, returns an empty list
            // and leaves the checked tab's store empty after the clear above.
            return tmpList;
        }
        /// <summary>
        /// Builds offer models for the checked tab like toOfferPo, but always with a fresh model
        /// per row and without the organisation filter. The returned list holds every offer that
        /// has detail rows, including a repeated Id, while the tab's list and lookup keep only the
        /// first model per Id.
        /// </summary>
        private List<RalmetecBrokerBillOffer> GetRalmetecBrokerBillOffers(System.Data.DataTable dtOffer, System.Data.DataTable dtDetails)
        {
            #region 要约清空
            // Clears the checked tab's store without null checks, so that tab's list and lookup
            // must exist before this is called.
            if (rbBillOffer.IsChecked.Value)
            {
                DefaultOfferList.Clear();
                DefaultOfferDic.Clear();
            }
            else if (rbTransaction.IsChecked.Value)
            {
                TransOfferList.Clear();
                TransOfferDic.Clear();
            }
            else if (rbDelete.IsChecked.Value)
            {
                DeleteOfferList.Clear();
                DeleteOfferDic.Clear();
            }
            #endregion

            #region 要约处理
            // Same placeholder text as in toOfferPo for blank display fields.
            string emptyString = "--";
            List<RalmetecBrokerBillOffer> tmpList = new List<RalmetecBrokerBillOffer>();
            if (dtOffer.Rows.Count > 0)
            {
                foreach (System.Data.DataRow dr in dtOffer.Rows)
                {
                    // Same Offerid filter as in toOfferPo, built by concatenation, with quotes in
                    // the Id doubled the same way.
                    System.Data.DataRow[] offerDetilsDr = dtDetails.Select("Offerid = '" + dr["Id"].ToString().Replace("'", "''") + "'");
                    if (offerDetilsDr.Length > 0)
                    {
                        // No reuse: each offer row gets its own model, even if its Id was seen
                        // earlier in this table.
                        RalmetecBrokerBillOffer offermodel = new RalmetecBrokerBillOffer();
                        offermodel.Id = dr["Id"].ToString();
                        offermodel.Side = dr["Side"].ToString();
                        offermodel.Priority = dr["Priority"].ToString();
                        #region 期限多选
                        // Bank and maturity codes are mapped as in toOfferPo. Unmapped codes are
                        // dropped, an all-unmapped bank list leaves the field at the new model's
                        // default, and maturity falls back to the placeholder.
                        if (!string.IsNullOrEmpty(dr["Acceptbank"].ToString()))
                        {
                            string[] nums = dr["Acceptbank"].ToString().Split(',');
                            if (nums != null && nums.Length > 0)
                            {
                                string res = "";
                                for (int i = 0; i < nums.Length; i++)
                                {
                                    string value = "";
                                    if (BillOfferHandler.Instance.bankDic.TryGetValue(nums[i], out value))
                                    {
                                        res += value + ",";
                                    }
                                }
                                if (!string.IsNullOrEmpty(res))
                                {
                                    offermodel.Acceptbank = res.Substring(0, res.Length - 1);
                                }
                            }
                        }
                        else
                        {
                            offermodel.Acceptbank = dr["Acceptbank"].ToString();
                        }

                        if (!string.IsNullOrEmpty(dr["Directbank"].ToString()))
                        {
                            string[] nums = dr["Directbank"].ToString().Split(',');
                            if (nums != null && nums.Length > 0)
                            {
                                string res = "";
                                for (int i = 0; i < nums.Length; i++)
                                {
                                    string value = "";
                                    if (BillOfferHandler.Instance.bankDic.TryGetValue(nums[i], out value))
                                    {
                                        res += value + ",";
                                    }
                                }
                                if (!string.IsNullOrEmpty(res))
                                {
                                    offermodel.Directbank = res.Substring(0, res.Length - 1);
                                }
                            }
                        }
                        else
                        {
                            offermodel.Directbank = dr["Directbank"].ToString();
                        }

                        if (!string.IsNullOrEmpty(dr["Maturitydate"].ToString()))
                        {
                            string[] nums = dr["Maturitydate"].ToString().Split(',');
                            if (nums != null && nums.Length > 0)
                            {
                                string res = "";
                                for (int i = 0; i < nums.Length; i++)
                                {
                                    string value = "";
                                    if (BillOfferHandler.Instance.monthUpperDic.TryGetValue(nums[i], out value))
                                    {
                                        res += value + ",";
                                    }
                                }
                                if (!string.IsNullOrEmpty(res))
                                {
                                    offermodel.Maturitydate = res.Substring(0, res.Length - 1);
                                }
                                else
                                {
                                    offermodel.Maturitydate = emptyString;
                                }
                            }
                        }
                        else
                        {
                            offermodel.Maturitydate = emptyString;
                        }
                        #endregion

                        offermodel.Maturitydate2 = dr["Maturitydate2"].ToString();
                        offermodel.AcceptbankName = dr["AcceptbankName"].ToString();
                        // Blank names, bank code, quantity unit and remark below get the
                        // placeholder, as in toOfferPo.
                        offermodel.AcceptbankName = string.IsNullOrWhiteSpace(offermodel.AcceptbankName) ? emptyString : offermodel.AcceptbankName;
                        offermodel.DirectbankName = dr["DirectbankName"].ToString();
                        offermodel.DirectbankName = string.IsNullOrWhiteSpace(offermodel.DirectbankName) ? emptyString : offermodel.DirectbankName;
                        offermodel.Qty = dr["Qty"].ToString();
                        offermodel.Unit = dr["Unit"].ToString();
                        offermodel.Price = dr["Price"].ToString();
                        offermodel.Bankid = dr["Bankid"].ToString();
                        offermodel.Bankcode = dr["Bankcode"].ToString();
                        offermodel.Bankcode = string.IsNullOrWhiteSpace(offermodel.Bankcode) ? emptyString : offermodel.Bankcode;
                        offermodel.Brokerid = dr["Brokerid"].ToString();
                        offermodel.Brokername = dr["Brokername"].ToString();
                        offermodel.Status = dr["Status"].ToString();
                        offermodel.Detailsflag = dr["Detailsflag"].ToString();
                        offermodel.Companyid = dr["Companyid"].ToString();
                        offermodel.Terminal = dr["Terminal"].ToString();
                        offermodel.Createtime = dr["Createtime"].ToString();
                        offermodel.Updatetime = dr["Updatetime"].ToString();
                        offermodel.Closeby = dr["Closeby"].ToString();
                        offermodel.Brokerip = dr["Brokerip"].ToString();
                        offermodel.QtyUnit = dr["QtyUnit"].ToString();
                        offermodel.QtyUnit = string.IsNullOrWhiteSpace(offermodel.QtyUnit) ? emptyString : offermodel.QtyUnit;

                        offermodel.Opponent = dr["Opponent"].ToString();
                        offermodel.Opponentbank = dr["Opponentbank"].ToString();
                        offermodel.Opponentbroker = dr["Opponentbroker"].ToString();
                        // Counterparty and broker columns swap by Side as in toOfferPo; only an
                        // exact Bid takes this first branch.
                        if ("Bid".Equals(offermodel.Side))
                        {
                            if (dr["Opponentbank"].ToString() != "" && dr["Opponent"].ToString() != "")
                            {
                                offermodel.CpOfr = dr["Opponentbank"].ToString() + "." + dr["Opponent"].ToString();
                            }
                            offermodel.BrokerO = dr["Opponentbroker"].ToString();
                            offermodel.BrokerB = dr["Brokername"].ToString();
                            if (dr["Bankcode"].ToString() != "" && dr["Trader"].ToString() != "")
                            {
                                offermodel.CpBid = dr["Bankcode"].ToString() + "." + dr["Trader"].ToString();
                            }
                        }
                        else
                        {
                            if (dr["Bankcode"].ToString() != "" && dr["Trader"].ToString() != "")
                            {
                                offermodel.CpOfr = dr["Bankcode"].ToString() + "." + dr["Trader"].ToString();
                            }
                            if (dr["Opponentbank"].ToString() != "" && dr["Opponent"].ToString() != "")
                            {
                                offermodel.CpBid = dr["Opponentbank"].ToString() + "." + dr["Opponent"].ToString();
                            }
                            offermodel.BrokerO = dr["Brokername"].ToString();
                            offermodel.BrokerB = dr["Opponentbroker"].ToString();
                        }
                        offermodel.Remark = dr["Remark"].ToString();
                        offermodel.Trader = dr["Trader"].ToString();
                        offermodel.Speed = dr["Speed"].ToString();
                        offermodel.Remark = string.IsNullOrWhiteSpace(offermodel.Remark) ? emptyString : offermodel.Remark;
                        // PriceNum mirrors Price; an empty price stays an empty string.
                        if (!string.IsNullOrEmpty(offermodel.Price))
                        {
                            offermodel.PriceNum = offermodel.Price;
                        }
                        else
                        {
                            offermodel.PriceNum = "";
                        }
                        #region 要约详情
                        ObservableCollection<RalmetecBrokerBillOfferdetail> details = new ObservableCollection<RalmetecBrokerBillOfferdetail>();
                        offermodel.IsExpanded = false;
                        // Every detail row is kept here; no organisation filter runs on any tab.
                        foreach (System.Data.DataRow item in offerDetilsDr)
                        {
                            RalmetecBrokerBillOfferdetail detailsmodel = new RalmetecBrokerBillOfferdetail();
                            detailsmodel.Id = item["Id"].ToString();
                            detailsmodel.Offerid = item["Offerid"].ToString();
                            detailsmodel.Billid = item["Billid"].ToString();
                            detailsmodel.Issuedate = DateTimeHelper.Instance.ToDateTime(item["Issuedate"].ToString());
                            detailsmodel.Acceptbank = item["Acceptbank"].ToString();
                            detailsmodel.Directbank = item["Directbank"].ToString();
                            detailsmodel.Acceptbankid = item["Acceptbankid"].ToString();
                            detailsmodel.Directbankid = item["Directbankid"].ToString();
                            detailsmodel.Maturitydate = DateTimeHelper.Instance.ToDateTime(item["Maturitydate"].ToString());
                            detailsmodel.Drawee = item["Drawee"].ToString();
                            detailsmodel.Payee = item["Payee"].ToString();
                            detailsmodel.Draweeinstid = item["Draweeinstid"].ToString();
                            detailsmodel.Payeeinstid = item["Payeeinstid"].ToString();
                            detailsmodel.Acceptbanknum = item["Acceptbanknum"].ToString();
                            detailsmodel.Directbanknum = item["Directbanknum"].ToString();
                            detailsmodel.Adjust = item["Adjust"].ToString();
                            detailsmodel.Subscribe = item["Subscribe"].ToString();
                            // Subscribe marker rule: hidden for blank, whitespace or exactly 0,
                            // shown for anything else.
                            if (item["Subscribe"] == null || item["Subscribe"].ToString().Trim() == ""
                                || item["Subscribe"].ToString() == "0")
                            {
                                detailsmodel.IsSubscribe = Visibility.Collapsed;
                            }
                            else
                            {
                                detailsmodel.IsSubscribe = Visibility.Visible;
                            }
                            detailsmodel.Pay = item["Pay"].ToString();
                            decimal profit = 0;
                            // An unparsable or empty Profit leaves the value at zero.
                            decimal.TryParse(item["Profit"].ToString(), out profit);
                            detailsmodel.Profit = profit;
                            detailsmodel.Qty = item["Qty"].ToString();
                            detailsmodel.Brokerid = item["Brokerid"].ToString();
                            detailsmodel.Brokername = item["Brokername"].ToString();
                            detailsmodel.Status = item["Status"].ToString();
                            detailsmodel.Companyid = item["Companyid"].ToString();
                            detailsmodel.Terminal = item["Terminal"].ToString();
                            detailsmodel.Createtime = item["Createtime"].ToString();
                            detailsmodel.Updatetime = item["Updatetime"].ToString();
                            detailsmodel.Closeby = item["Closeby"].ToString();
                            detailsmodel.Brokerip = item["Brokerip"].ToString();
                            detailsmodel.Acceptbanktype = item["Acceptbanktype"].ToString();
                            detailsmodel.Directbanktype = item["Directbanktype"].ToString();
                            detailsmodel.IsToExport = false;
                            // QtyCal must parse as a decimal; otherwise decimal.Parse throws and
                            // the conversion stops partway.
                            detailsmodel.QtyNum = decimal.Parse(item["QtyCal"].ToString());

                            details.Add(detailsmodel);
                        }
                        #endregion
                        offermodel.OfferDetails = details;
                        offermodel.SelectedAmount = "0亿";
                        offermodel.IsAllCheck = false;
                        // Added to the result before the duplicate check, so the result can hold
                        // two models with the same Id while the tab store keeps only the first.
                        tmpList.Add(offermodel);
                        if (rbBillOffer.IsChecked.Value)
                        {
                            // Registration needs a new Id and at least one detail row. The count
                            // check always passes here, since the offer is only built when detail
                            // rows were found and all of them are kept.
                            if (!this.DefaultOfferDic.ContainsKey(offermodel.Id))
                            {
                                if (offermodel.OfferDetails.Count > 0)
                                {
                                    DefaultOfferList.Add(offermodel);
                                    DefaultOfferDic.Add(offermodel.Id, offermodel);
                                }
                            }

                        }
                        else if (rbTransaction.IsChecked.Value)
                        {
                            // Same registration rule for the transaction tab.
                            if (!this.TransOfferDic.ContainsKey(offermodel.Id))
                            {
                                if (offermodel.OfferDetails.Count > 0)
                                {
                                    TransOfferList.Add(offermodel);
                                    TransOfferDic.Add(offermodel.Id, offermodel);
                                }
                            }

                        }
                        else if (rbDelete.IsChecked.Value)
                        {
                            // Same registration rule for the deletion tab.
                            if (!this.DeleteOfferDic.ContainsKey(offermodel.Id))
                            {
                                if (offermodel.OfferDetails.Count > 0)
                                {
                                    DeleteOfferList.Add(offermodel);
                                    DeleteOfferDic.Add(offermodel.Id, offermodel);
                                }
                            }
                        }
                    }
                }
            }

            #endregion
            // Returns every offer built in this call, whether or not it was newly registered in
            // the tab store.
            return tmpList;
        }

        #region  切换
        /// <summary>
        /// Rejects any typed text that is not all ASCII digits, so the start box takes whole
        /// numbers only. Marking the event handled stops the character from being inserted.
        /// </summary>
        private void tbQty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("^[0-9]+$");
            e.Handled = !re.IsMatch(e.Text);
        }

        /// <summary>
        /// Copies the trimmed start value into all three tab queries, so switching tabs keeps the
        /// same qty range without typing it again.
        /// </summary>
        private void tbQty_TextChanged(object sender, TextChangedEventArgs e)
        {
            Defaultpo.QtyStart = tbQty.Text.Trim();
            Transpo.QtyStart = tbQty.Text.Trim();
            Deletepo.QtyStart = tbQty.Text.Trim();
        }

        /// <summary>
        /// On Enter, reloads only when both qty boxes are filled or both are empty. With just one
        /// box filled, Enter does nothing, so a half-open range is never sent to refreshData.
        /// </summary>
        private void tbQty_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                bool isMyDeal = false;
                // isMyDeal is true only on the transaction tab with the my-deal box ticked; both
                // controls are null-checked before being read.
                if (rbTransaction != null && cbMyDeal != null && rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                {
                    isMyDeal = true;
                }
                // Both boxes filled: reload with the full range.
                if (!string.IsNullOrEmpty(tbQty.Text.Trim()) && !string.IsNullOrEmpty(tbQty2.Text.Trim()))
                {
                    refreshData(isMyDeal);
                }
                // Both boxes empty: reload with no qty limit. The two conditions exclude each
                // other, so refreshData runs at most once per key press.
                if (string.IsNullOrEmpty(tbQty.Text.Trim()) && string.IsNullOrEmpty(tbQty2.Text.Trim()))
                {
                    refreshData(isMyDeal);
                }
            }
        }

        /// <summary>
        /// Same digits-only rule for the end box.
        /// </summary>
        private void tbQty2_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("^[0-9]+$");
            e.Handled = !re.IsMatch(e.Text);
        }

        /// <summary>
        /// Copies the trimmed end value into all three tab queries, in step with the start box.
        /// </summary>
        private void tbQty2_TextChanged(object sender, TextChangedEventArgs e)
        {
            Defaultpo.QtyEnd = tbQty2.Text.Trim();
            Transpo.QtyEnd = tbQty2.Text.Trim();
            Deletepo.QtyEnd = tbQty2.Text.Trim();
        }

        /// <summary>
        /// Same Enter rule as the start box: reload only when both boxes are filled or both are
        /// empty.
        /// </summary>
        private void tbQty2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                bool isMyDeal = false;
                // isMyDeal is set only for the transaction tab with the my-deal box ticked.
                if (rbTransaction != null && cbMyDeal != null && rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                {
                    isMyDeal = true;
                }
                // Both boxes filled: reload with the full range.
                if (!string.IsNullOrEmpty(tbQty.Text.Trim()) && !string.IsNullOrEmpty(tbQty2.Text.Trim()))
                {
                    refreshData(isMyDeal);
                }
                // Both boxes empty: reload with no qty limit.
                if (string.IsNullOrEmpty(tbQty.Text.Trim()) && string.IsNullOrEmpty(tbQty2.Text.Trim()))
                {
                    refreshData(isMyDeal);
                }
            }
        }
        #endregion
    }
}
