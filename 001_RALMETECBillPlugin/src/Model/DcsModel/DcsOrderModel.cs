using RALMETEC.Frame.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RALMETEC.Bill.Plugin.Utils.DcsConsts;

namespace RALMETEC.Bill.Plugin.Model.DcsModel
{
    /// <summary>
    /// Every stored property is a string, so numbers, flags and times stay as text and are
    /// converted only inside the display getters.
    /// </summary>
    public class DcsOrderModel : BaseModel, ICloneable
    {
        public string RowCode { get; set; }
        /// <summary>
        /// seq is shown through SeqDisplay; RowCode is stored as given and not read by any getter
        /// in this class.
        /// </summary>
        public string seq { get; set; }

        public string contractId { get; set; }
        public string oldContractId { get; set; }
        /// <summary>
        /// orderNo drives both OrderNoDisplay and IsRelate.
        /// </summary>
        public string orderNo { get; set; }
        public string versionNo { get; set; }
        public string mbsNo { get; set; }
        public string urgent { get; set; }
        /// <summary>
        /// dealStatus holds a status code as text. DealStatusDisplay maps it, and both
        /// broker-status getters refuse result "2" when it equals "-1".
        /// </summary>
        public string dealStatus { get; set; }
        public string prevDealStatus { get; set; }
        public string deskName { get; set; }
        public string category { get; set; }
        public string market { get; set; }
        /// <summary>
        /// createTime and dealTime are kept as text; nothing in this class parses them.
        /// </summary>
        public string createTime { get; set; }
        public string dealTime { get; set; }
        public string price { get; set; }
        public string tradeNote { get; set; }
        public string trader { get; set; }
        public string maturityDate { get; set; }
        public string days { get; set; }
        public string volume { get; set; }
        public string dealCurr { get; set; }
        public string settlementMode { get; set; }
        public string related { get; set; }
        public string relatedMsg { get; set; }
        public string noBillList { get; set; }
        public string billAttachmentId { get; set; }

        /// <summary>
        /// Bid-side fields. The offer block below mirrors them one for one, with ofr in place of
        /// bid, and the paired getters read both blocks the same way.
        /// </summary>
        public string bidBridge { get; set; }
        public string bidBankId { get; set; }
        public string bidBankCode { get; set; }
        public string bidBankCity { get; set; }
        /// <summary>
        /// bidBankName and bidBankAgentName feed CpBidDisplay.
        /// </summary>
        public string bidBankName { get; set; }
        public string mbsBidBankCode { get; set; }
        public string mbsBidBankCity { get; set; }
        public string bidBankAgentId { get; set; }
        public string bidBankAgentCode { get; set; }
        public string bidBankAgentName { get; set; }
        /// <summary>
        /// bidBrokerIdA is the only broker id that bidBrokerStatus compares against the confirmed
        /// ids.
        /// </summary>
        public string bidBrokerIdA { get; set; }
        public string bidBrokerIdB { get; set; }
        public string bidBrokerRalmeTec { get; set; }
        public string bidBrokerIdD { get; set; }
        /// <summary>
        /// The four names are joined in A to D order by BrokerBidDisplay.
        /// </summary>
        public string bidBrokerNameA { get; set; }
        public string bidBrokerNameB { get; set; }
        public string bidBrokerNameC { get; set; }
        public string bidBrokerNameD { get; set; }
        public string bidBrokerCodeA { get; set; }
        public string bidBrokerCodeB { get; set; }
        public string bidBrokerCodeC { get; set; }
        public string bidBrokerCodeD { get; set; }
        public string bidPercentA { get; set; }
        public string bidPercentB { get; set; }
        public string bidPercentC { get; set; }
        public string bidPercentD { get; set; }
        public string bidBrokerage { get; set; }
        public string brokerageCutNoteBid { get; set; }
        public string bidChannel { get; set; }
        public string bidNoConfirm { get; set; }
        public string bidNoComments { get; set; }
        public string bidPayForName { get; set; }
        public string bidPayForId { get; set; }
        public string bidPayForCity { get; set; }
        public string bidPayForAgentId { get; set; }
        public string bidPayForAgentName { get; set; }
        public string bidPayForAgentCode { get; set; }
        public string bidPayForNoConfirm { get; set; }
        public string bidPayForNoComments { get; set; }
        public string bidNotedBankName { get; set; }
        public string bidNotedBroker { get; set; }
        public string bidNotedBankId { get; set; }
        public string bidNotedBrokerId { get; set; }
        public string bidNotedBankCode { get; set; }
        public string bidNotedBrokerCode { get; set; }

        public string ofrBridge { get; set; }
        public string ofrBankId { get; set; }
        public string ofrBankCode { get; set; }
        public string ofrBankCity { get; set; }
        /// <summary>
        /// ofrBankName and ofrBankAgentName feed CpOfrDisplay.
        /// </summary>
        public string ofrBankName { get; set; }
        public string mbsOfrBankCode { get; set; }
        public string mbsOfrBankCity { get; set; }
        public string ofrBankAgentId { get; set; }
        public string ofrBankAgentCode { get; set; }
        public string ofrBankAgentName { get; set; }
        /// <summary>
        /// ofrBrokerIdA is the only broker id that ofrBrokerStatus compares against the confirmed
        /// ids.
        /// </summary>
        public string ofrBrokerIdA { get; set; }
        public string ofrBrokerIdB { get; set; }
        public string ofrBrokerRalmeTec { get; set; }
        public string ofrBrokerIdD { get; set; }
        public string ofrBrokerNameA { get; set; }
        public string ofrBrokerNameB { get; set; }
        public string ofrBrokerNameC { get; set; }
        public string ofrBrokerNameD { get; set; }
        public string ofrBrokerCodeA { get; set; }
        public string ofrBrokerCodeB { get; set; }
        public string ofrBrokerCodeC { get; set; }
        public string ofrBrokerCodeD { get; set; }
        public string ofrPercentA { get; set; }
        public string ofrPercentB { get; set; }
        public string ofrPercentC { get; set; }
        public string ofrPercentD { get; set; }
        public string ofrBrokerage { get; set; }
        public string brokerageCutNoteOfr { get; set; }
        public string ofrChannel { get; set; }
        public string ofrNoConfirm { get; set; }
        public string ofrNoComments { get; set; }
        public string ofrPayForId { get; set; }
        public string ofrPayForName { get; set; }
        public string ofrPayForCity { get; set; }
        public string ofrPayForAgentId { get; set; }
        public string ofrPayForAgentName { get; set; }
        public string ofrPayForAgentCode { get; set; }
        public string ofrPayForNoConfirm { get; set; }
        public string ofrPayForNoComments { get; set; }
        public string ofrNotedBankName { get; set; }
        public string ofrNotedBroker { get; set; }
        public string ofrNotedBankId { get; set; }
        public string ofrNotedBrokerId { get; set; }
        public string ofrNotedBankCode { get; set; }
        public string ofrNotedBrokerCode { get; set; }

        /// <summary>
        /// Payment, back-office and special-term fields are stored as given and not read by any
        /// getter in this class.
        /// </summary>
        public string paymentOfr { get; set; }
        public string paymentBid { get; set; }
        public string infoBackOffice { get; set; }
        public string specialTerms { get; set; }
        public string specialPartyOfr { get; set; }
        public string specialPartyBid { get; set; }

        /// <summary>
        /// The check flags are compared with the exact text "true", so any other value, including
        /// "True" or null, does not count as checked.
        /// </summary>
        public string bidCheck { get; set; }
        public string ofrCheck { get; set; }

        /// <summary>
        /// The submit, approval-level, manager, destroy, lock and operator fields are stored as
        /// given; no getter here reads them.
        /// </summary>
        public string submitTime { get; set; }
        public string updateTime { get; set; }
        public string specialFlag { get; set; }
        public string isSubscribed { get; set; }
        public string checkLevel { get; set; }

        public string currLevel { get; set; }
        public string backOperated { get; set; }
        public string deskManagerName { get; set; }
        public string seniorManagerName { get; set; }
        public string topManagerName { get; set; }
        public string complianceName { get; set; }
        public string clearingManagerName { get; set; }
        public string destroyFlag { get; set; }
        public string destroyReason { get; set; }
        public string destroyCheckLevel { get; set; }
        public string destroyCurrLevel { get; set; }
        public string feedBack { get; set; }
        public string inHand { get; set; }
        public string locker { get; set; }

        public string contractIdProName { get; set; }

        public string operatorName { get; set; }

        #region 显示
        /// <summary>
        /// 状态中文描述
        /// </summary>
        public string DealStatusDisplay
        {
            get
            {
                string statusStr = dealStatus;
                // Null or empty returns the value itself. A code not in the switch, such as "4",
                // falls to default and comes back unchanged.
                if (string.IsNullOrEmpty(dealStatus))
                    return dealStatus;
                // Each listed code maps to one fixed Chinese label.
                switch (dealStatus)
                {
                    case "0":
                        statusStr = "待确认";
                        break;
                    case "1":
                        statusStr = "待提交";
                        break;
                    case "2":
                        statusStr = "已提交";
                        break;
                    case "3":
                        statusStr = "已通过";
                        break;
                    case "5":
                        statusStr = "未通过";
                        break;
                    case "7":
                        statusStr = "已毁单";
                        break;
                    case "13":
                        statusStr = "送审中";
                        break;
                    case "-1":
                        statusStr = "已删除";
                        break;
                    default:
                        break;
                }

                return statusStr;
            }
        }
        /// <summary>
        /// 中介名称拼接
        /// </summary>
        public string BrokerBidDisplay
        {
            get
            {
                // Starts from name A as it is, then appends B, C and D when they are not blank. A
                // "/" is added only when the text built so far is not blank, e.g. A="X", B=null,
                // C="Z", D=" " gives "X/Z", and A=null, B="Y" gives "Y". A whitespace-only A is
                // kept, and the next name is appended after it with no slash.
                string brokerName = bidBrokerNameA;
                if (!string.IsNullOrWhiteSpace(bidBrokerNameB))
                {
                    if (!string.IsNullOrWhiteSpace(brokerName))
                    {
                        brokerName = brokerName + "/" + bidBrokerNameB;
                    }
                    else
                    {
                        brokerName += bidBrokerNameB;
                    }
                }
                if (!string.IsNullOrWhiteSpace(bidBrokerNameC))
                {
                    if (!string.IsNullOrWhiteSpace(brokerName))
                    {
                        brokerName = brokerName + "/" + bidBrokerNameC;
                    }
                    else
                    {
                        brokerName += bidBrokerNameC;
                    }
                }
                if (!string.IsNullOrWhiteSpace(bidBrokerNameD))
                {
                    if (!string.IsNullOrWhiteSpace(brokerName))
                    {
                        brokerName = brokerName + "/" + bidBrokerNameD;
                    }
                    else
                    {
                        brokerName += bidBrokerNameD;
                    }
                }

                return brokerName;
            }
        }

        public string BrokerOfrDisplay
        {
            get
            {
                // Applies the same joining rules as BrokerBidDisplay to the four offer-side names.
                string brokerName = ofrBrokerNameA;
                if (!string.IsNullOrWhiteSpace(ofrBrokerNameB))
                {
                    if (!string.IsNullOrWhiteSpace(brokerName))
                    {
                        brokerName = brokerName + "/" + ofrBrokerNameB;
                    }
                    else
                    {
                        brokerName += ofrBrokerNameB;
                    }
                }
                if (!string.IsNullOrWhiteSpace(ofrBrokerNameC))
                {
                    if (!string.IsNullOrWhiteSpace(brokerName))
                    {
                        brokerName = brokerName + "/" + ofrBrokerNameC;
                    }
                    else
                    {
                        brokerName += ofrBrokerNameC;
                    }
                }
                if (!string.IsNullOrWhiteSpace(ofrBrokerNameD))
                {
                    if (!string.IsNullOrWhiteSpace(brokerName))
                    {
                        brokerName = brokerName + "/" + ofrBrokerNameD;
                    }
                    else
                    {
                        brokerName += ofrBrokerNameD;
                    }
                }

                return brokerName;
            }
        }

        public string CpBidDisplay
        {
            get
            {
                // Joins bank name and agent name with ".", e.g. bank "B1" and agent "A1" give
                // "B1.A1". A blank bank name yields the agent name alone, and when both are blank
                // the bank value is returned as it is.
                string cpnameDisplay = bidBankName;
                if (!string.IsNullOrWhiteSpace(cpnameDisplay))
                {
                    if (!string.IsNullOrWhiteSpace(bidBankAgentName))
                        cpnameDisplay = cpnameDisplay + "." + bidBankAgentName;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(bidBankAgentName))
                        cpnameDisplay = bidBankAgentName;
                }
                return cpnameDisplay;
            }
        }

        public string CpOfrDisplay
        {
            get
            {
                // Applies the same joining rules as CpBidDisplay to the offer-side bank and agent
                // names.
                string cpnameDisplay = ofrBankName;
                if (!string.IsNullOrWhiteSpace(cpnameDisplay))
                {
                    if (!string.IsNullOrWhiteSpace(ofrBankAgentName))
                        cpnameDisplay = cpnameDisplay + "." + ofrBankAgentName;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(ofrBankAgentName))
                        cpnameDisplay = ofrBankAgentName;
                }
                return cpnameDisplay;
            }
        }
        /// <summary>
        /// bid中已经确定的中介状态
        /// </summary>
        public string bidBrokerStatus
        {
            get
            {
                string status = "3";
                // The confirmed ids start with the current user. If ConfirmDealList has an entry
                // for that user, every non-blank id in that entry's Users is added without
                // duplicates. A null or empty ConfirmDealList leaves only the current user.
                List<string> confiredBrokerId = new List<string>();
                confiredBrokerId.Add(RALMETEC.Frame.Utils.LocalEnv.UserInfo.UserId);
                var confirmdeals = RALMETEC.Bill.Plugin.Utils.BillSystemParasManage.Instance().ConfirmDealList;
                if (confirmdeals != null && confirmdeals.Count > 0)
                {
                    if (confirmdeals.Any(o => o.UserId == RALMETEC.Frame.Utils.LocalEnv.UserInfo.UserId))
                    {
                        // The Any check just above means FirstOrDefault finds an entry here, so
                        // AccountInfo is not null.
                        AccountInfo AccountInfo = confirmdeals.Where(o => o.UserId == RALMETEC.Frame.Utils.LocalEnv.UserInfo.UserId).FirstOrDefault();
                        if (AccountInfo.Users != null && AccountInfo.Users.Count > 0)
                        {
                            foreach (AccountInfo o in AccountInfo.Users)
                            {
                                if (!string.IsNullOrWhiteSpace(o.UserId) && !confiredBrokerId.Contains(o.UserId))
                                    confiredBrokerId.Add(o.UserId);
                            }
                        }
                    }
                }
                // Returns "1" when bidCheck is "true", whatever the broker. Otherwise it returns
                // "2" when broker A is a confirmed id and dealStatus is not "-1", and "3" in every
                // other case. E.g. bidCheck "false", bidBrokerIdA equal to the current user and
                // dealStatus "2" give "2"; the same with dealStatus "-1" gives "3".
                if (this.bidCheck == "true")
                {
                    status = "1";
                }
                else
                if (!string.IsNullOrWhiteSpace(bidBrokerIdA) && confiredBrokerId.Contains(bidBrokerIdA) && dealStatus != "-1")
                {
                    status = "2";
                }
                else
                {
                    status = "3";
                }
                return status;
            }
        }
        /// <summary>
        /// ofr中已经确定的中介状态
        /// </summary>
        public string ofrBrokerStatus
        {
            get
            {
                // Same rules as bidBrokerStatus, using ofrCheck and ofrBrokerIdA. The confirmed-id
                // list is rebuilt on every get, so the result follows any change to the current
                // user or to ConfirmDealList.
                string status = "3";
                List<string> confiredBrokerId = new List<string>();
                confiredBrokerId.Add(RALMETEC.Frame.Utils.LocalEnv.UserInfo.UserId);
                var confirmdeals = RALMETEC.Bill.Plugin.Utils.BillSystemParasManage.Instance().ConfirmDealList;
                if (confirmdeals != null && confirmdeals.Count > 0)
                {
                    if (confirmdeals.Any(o => o.UserId == RALMETEC.Frame.Utils.LocalEnv.UserInfo.UserId))
                    {
                        AccountInfo AccountInfo = confirmdeals.Where(o => o.UserId == RALMETEC.Frame.Utils.LocalEnv.UserInfo.UserId).FirstOrDefault();
                        if (AccountInfo.Users != null && AccountInfo.Users.Count > 0)
                        {
                            foreach (AccountInfo o in AccountInfo.Users)
                            {
                                if (!string.IsNullOrWhiteSpace(o.UserId) && !confiredBrokerId.Contains(o.UserId))
                                    confiredBrokerId.Add(o.UserId);
                            }
                        }
                    }
                }
                if (this.ofrCheck == "true")
                {
                    status = "1";
                }
                else
                if (!string.IsNullOrWhiteSpace(ofrBrokerIdA) && confiredBrokerId.Contains(ofrBrokerIdA) && dealStatus != "-1")
                {
                    status = "2";
                }
                else
                {
                    status = "3";
                }
                return status;
            }
        }
        /// <summary>
        /// 单号显示
        /// </summary>
        public string OrderNoDisplay
        {
            get
            {
                string showOrderNo = orderNo;
                // Whitespace-only text also counts as blank and shows BlockEmptyContent; the same
                // rule applies to the related-order and trade-note displays below.
                if (string.IsNullOrWhiteSpace(showOrderNo))
                {
                    showOrderNo = BaseConsts.BlockEmptyContent;
                }
                return showOrderNo;
            }
        }

        /// <summary>
        /// 关联单号显示
        /// </summary>
        public string RelatedMsgDisplay
        {
            get
            {
                string showRelatedMsg = relatedMsg;
                if (string.IsNullOrWhiteSpace(showRelatedMsg))
                {
                    showRelatedMsg = BaseConsts.BlockEmptyContent;
                }
                return showRelatedMsg;
            }
        }


        /// <summary>
        /// 交易备注显示
        /// </summary>
        public string TradeNoteDisplay
        {
            get
            {
                string showTradeNote = tradeNote;
                if (string.IsNullOrWhiteSpace(showTradeNote))
                {
                    showTradeNote = BaseConsts.BlockEmptyContent;
                }
                return showTradeNote;
            }
        }


        /// <summary>
        /// 金额显示
        /// </summary>
        public string VolumeDisplay
        {

            get
            {
                string showVolume = volume;
                if (string.IsNullOrWhiteSpace(showVolume))
                {
                    return BaseConsts.BlockEmptyContent;
                }
                return showVolume = Convert.ToDouble(showVolume).ToString("0.00") + "亿";
            }
        }
        /// <summary>
        /// 价格显示
        /// </summary>
        public string PriceDisplay
        {
            get
            {
                string showprice = price;
                if (string.IsNullOrWhiteSpace(showprice))
                {
                    return BaseConsts.BlockEmptyContent;
                }
                // Formats to three decimals, e.g. "2.5" gives "2.500". Non-numeric text throws
                // FormatException.
                return Convert.ToDouble(showprice).ToString("0.000");
            }
        }
        /// <summary>
        /// 天数显示
        /// </summary>
        /// <returns></returns>
        public string DaysDisplay
        {
            get
            {
                string showdays = days;
                if (string.IsNullOrWhiteSpace(showdays))
                {
                    return BaseConsts.BlockEmptyContent;
                }
                // Formatted like PriceDisplay, with three decimals, so "30" shows as "30.000".
                return Convert.ToDouble(showdays).ToString("0.000");
            }
        }
        /// <summary>
        /// 是否是首单
        /// </summary>
        public string IsRelate
        {
            get
            {
                // Returns "2" when orderNo ends with "00", e.g. "A100", and "1" for any other or
                // blank number, e.g. "A101".
                string istrue = "1";
                if (!string.IsNullOrWhiteSpace(orderNo))
                {
                    if (orderNo.EndsWith("00"))
                    {
                        istrue = "2";
                    }
                }
                return istrue;
            }
        }
        /// <summary>
        /// 弹出提示框
        /// </summary>
        public string IsShowToolTips
        {
            get
            {
                // Returns the constant "true" for every record.
                return "true";
            }
        }

        public string SeqDisplay
        {
            get
            {
                // Null or whitespace seq shows BlockEmptyContent; any other value is returned
                // unchanged.
                if (string.IsNullOrWhiteSpace(seq))
                {
                    return BaseConsts.BlockEmptyContent;
                }
                else
                {
                    return seq;
                }
            }
        }
        #endregion
        #region CopyObject
        public object Clone()
        {
            // MemberwiseClone copies each field reference. The properties declared here are
            // immutable strings, so reassigning one on the clone leaves this instance unchanged.
            return this.MemberwiseClone();
        }

        public DcsOrderModel Copy()
        {
            // Json.NET serializes the public read-only display getters too, so each one runs
            // during the copy. Their exceptions propagate, such as one from a non-numeric volume,
            // and the status getters read LocalEnv at that moment. Get-only properties are skipped
            // on deserialization, so only settable values carry over into the new object.
            return JsonConvert.DeserializeObject<DcsOrderModel>(JsonConvert.SerializeObject(this));
        }

        #endregion



    }
}
