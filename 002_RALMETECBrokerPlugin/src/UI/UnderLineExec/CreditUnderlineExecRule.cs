/*
 * Turns the lines of a pasted credit-bond quote into the fields of an order. Each trimmed line is
 * tried in turn as a bond name, a quantity, a price, a settlement token, a contact and a broker,
 * and the first line matching each kind wins. Per-kind flags record what was found. After the
 * loop, anything not found is cleared or given a default: a quantity of 3000 and a settlement of
 * "明天+0". AnalysisSettle validates settlement tokens against the list the private constructor
 * builds, and the single instance is reached through Instance.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.CRM;
using RALMETEC.Broker.Plugin.CRM;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Globalization;

namespace RALMETEC.Broker.Plugin.UI.UnderLineExec
{
    /// <summary>
    /// 信用债的解析规则
    /// </summary>
    public class CreditUnderlineExecRule : BaseUnderlineExec
    {
        /// <summary>
        /// 信用债解析实例
        /// </summary>
        public static CreditUnderlineExecRule Instance => instance;
        /// <summary>
        /// 合法关键字集合
        /// </summary>
        private readonly List<string> DefaultSettleArray = new List<string>();
        /// <summary>
        /// Initializes a new instance of the <see cref="CreditUnderlineExecRule"/> class.
        /// 信用债解析规则初始化
        /// </summary>
        private CreditUnderlineExecRule()
        {
            //当前日期之后的日期
            DefaultSettleArray.Add("+0");
            // Only these exact tokens are accepted by AnalysisSettle besides the M.d+0/1 form;
            // the match is exact and case-sensitive, so "明天 +0" with a space is rejected.
            DefaultSettleArray.Add("+1");
            // The weekday tokens are listed explicitly, each with both +0 and +1, because
            // AnalysisSettle only does an exact lookup for them.
            DefaultSettleArray.Add("明天+0");
            DefaultSettleArray.Add("明天+1");
            DefaultSettleArray.Add("周一+0");
            DefaultSettleArray.Add("周一+1");
            DefaultSettleArray.Add("周二+0");
            DefaultSettleArray.Add("周二+1");
            DefaultSettleArray.Add("周三+0");
            DefaultSettleArray.Add("周三+1");
            DefaultSettleArray.Add("周四+0");
            DefaultSettleArray.Add("周四+1");
            DefaultSettleArray.Add("周五+0");
            DefaultSettleArray.Add("周五+1");
            DefaultSettleArray.Add("周六+0");
            DefaultSettleArray.Add("周六+1");
            DefaultSettleArray.Add("周日+0");
            DefaultSettleArray.Add("周日+1");
        }
        /// <summary>
        /// 文本解析主方法
        /// </summary>
        /// <param name="index"></param>
        /// <param name="changeOrder">修改的订单</param>
        /// <param name="lineData">每行数据</param>
        public override void Analysis(int index, OrderDetailPo changeOrder, string[] lineData)
        {
            // This is the fallback written to qty when no line yields a quantity; a parsed
            // quantity must lie strictly between 200 and 2000000.
            int DEFAUTLSIZE = 3000;            

            // 如果文本行中没有发现A文本，则自动分配为自己分配a

            if ((String.IsNullOrEmpty(changeOrder.brokerIdA) && String.IsNullOrEmpty(changeOrder.brokerIdB))
                || (String.IsNullOrEmpty(changeOrder.brokerIdA) && !String.IsNullOrEmpty(changeOrder.brokerIdB)))
            {
                // The condition reduces to brokerIdA being empty. Whatever brokerIdB holds, an
                // empty A side is filled with the logged-in user before any line is read.
                changeOrder.brokerIdA = LocalEnv.UserInfo.UserId;
                changeOrder.brokerNameA = LocalEnv.UserInfo.FullName;
            }
            // 如果文本行中没有发现量词，则取默认量3000万
            decimal qtyValue = default(decimal);
            // There is one flag per field kind, and each kind is taken from the first line that
            // matches it. After the loop, these flags decide which fields are cleared or
            // defaulted.
            bool isBondQuote = false;
            bool isPriceQuote = false;
            bool isQtyQuote = false;
            bool isSettlementQuote = false;
            bool isAgent = false;
            bool isBroker = false;
            DataTable dtInst = null;
            // 逐行解析
            foreach (var item in lineData)
            {
                var line = item.Trim();
                // 债券简称解析
                BondGridDataPo bond = GetBestBond(line, 20);
                if (bond != null && !isBondQuote)
                {
                    changeOrder.goodsCode = bond.BondID;
                    changeOrder.goodsShortName = bond.ShortName;
                    changeOrder.timeToMaturity = bond.RemaingingTime;
                    changeOrder.goodstype = bond.Goodstype;
                    changeOrder.goodsSubType = bond.Subtype;

                    isBondQuote = true;
                }
                else
                {
                    // AnalysisQty expands shorthand first, so "3k" gives 3000 and "2e" gives
                    // 20000, and the expanded value must lie strictly between 200 and 2000000.
                    if (decimal.TryParse(DataAnalysisHelper.AnalysisQty(line), out qtyValue) && qtyValue < 2000000 && qtyValue > 200 && !isQtyQuote)
                    {
                        var unUse = 0m;
                        // A bare number counts as a quantity only when it is below 99999. For
                        // example, "5000" is accepted, but "150000" passes the range check, is
                        // rejected here and, since this branch was entered, is not tried as
                        // anything else.
                        if (decimal.TryParse(line,out unUse))
                        {
                            if (unUse < 99999)
                            {
                                changeOrder.qty = qtyValue;
                                isQtyQuote = true;
                            }
                        }
                        else
                        {
                            changeOrder.qty = qtyValue;
                            isQtyQuote = true;
                        }
                    }
                    // 如果该行不是量词、日期，则取价格关键字
                    else if (!line.Contains('+') && decimal.TryParse(line, out qtyValue) && qtyValue < 200 && !isPriceQuote)
                    {
                        // A plain number under 200 with no '+' becomes the price, e.g. "3.25".
                        // Values such as "150" that fail the quantity range land here too, while
                        // exactly "200" fits neither branch and goes on to the lookups.
                        changeOrder.price = qtyValue;
                        isPriceQuote = true;
                    }
                    // 如果该行不是量词、日期、价格关键字，则可以视为交易员
                    else
                    {
                        // Lines that are not a bond, a quantity or a price are split on "/" so
                        // that a pair such as "明天+0/明天+1" can set both settlement fields. An empty
                        // line yields no parts and goes straight to the lookups.
                        var settles = line.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        // 含有斜杠交割日，需要分别判断
                        if (settles != null && settles.Length > 1) 
                        {
                            var settle = AnalysisSettle(settles[0]);
                            if (!string.IsNullOrEmpty(settle) && !isSettlementQuote)
                            {
                                // With two parts, the first goes to settlementtype2 and the second
                                // to settlementType. If only the first part is valid,
                                // settlementtype2 keeps it while the flag stays unset, and the
                                // line continues to the lookups.
                                changeOrder.settlementtype2 = settle;
                                settle = AnalysisSettle(settles[1]);
                                if (!string.IsNullOrEmpty(settle))
                                {
                                    changeOrder.settlementType = settle;
                                    isSettlementQuote = true;
                                    continue;
                                }
                            }
                        }
                        else if (settles.Length > 0)
                        {
                            var settle = AnalysisSettle(settles[0]);
                            if (!string.IsNullOrEmpty(settle) && !isSettlementQuote)
                            {
                                // A single valid token fills both settlement fields, but the line
                                // is still passed on to the contact and broker lookups below.
                                changeOrder.settlementType = changeOrder.settlementtype2 = settle;
                                isSettlementQuote = true;
                            }
                        }
                       
                        if (!isAgent)
                        {
                            // The contact lookup runs only until one contact is found. A hit fills
                            // the A-side agent fields and skips the broker lookup for that line.
                            dtInst = CRMService.Instance.GetContactByName(line, 1);
                            if (dtInst.Rows.Count > 0)
                            {
                                var instId = dtInst.Rows[0]["instid"] as string;
                                if (!string.IsNullOrEmpty(instId))
                                {
                                    // The bank fields are set only when the contact row has an
                                    // instid and this lookup returns a row; the agent name and id
                                    // below are set either way.
                                    DataTable dtBank = CRMService.Instance.GetInstByIn("'" + instId + "'", 1);
                                    if (dtBank != null && dtBank.Rows.Count > 0)
                                    {
                                        changeOrder.bankIdA = dtBank.Rows[0]["idbkey"]?.ToString() ?? "";
                                        changeOrder.bankCodeA = GetInstName(dtBank.Rows[0], changeOrder.goodsCode);
                                    }
                                }
                                changeOrder.bankAgentNameA = dtInst.Rows[0]["namecn"].ToString();
                                changeOrder.bankagentIdA = dtInst.Rows[0]["idbkey"]?.ToString() ?? "";
                                isAgent = true;
                                continue;
                            }
                            else
                            {
                                isAgent = false;
                            }
                        }
                        // 如果不是量词、日期、价格、交易员关键字，则可以视为经纪人
                        if (!isBroker)
                        {
                            // The broker search uses the order's goodstype as it stands at this
                            // line, so a bond matched on a later line does not affect it.
                            DataTable dtBroker = CRMService.Instance.GetBrokerByGoodstype(line, "", 1, changeOrder==null?string.Empty: changeOrder.goodstype);
                            if (dtBroker.Rows.Count > 0)
                            {
                                changeOrder.brokerNameB = dtBroker.Rows[0]["AccountName"].ToString();
                                changeOrder.brokerIdB = dtBroker.Rows[0]["Idb_Key"]?.ToString() ?? "";
                                isBroker = true;
                            }
                            else
                            {
                                isBroker = false;
                            }
                        }
                    }
                }
            }
            // 分析完毕后的文本结果判断处理
            if (!isAgent)
            {
                // Fields not found in the text are cleared so that values already on changeOrder
                // before this call do not survive. brokerIdA, set at the start, is left untouched.
                changeOrder.bankIdA = string.Empty;
                changeOrder.bankCodeA = string.Empty;
                changeOrder.bankAgentNameA = string.Empty;
                changeOrder.bankagentIdA = string.Empty;
            }
            if (!isBroker)
            {
                changeOrder.brokerNameB = string.Empty;
                changeOrder.brokerIdB = string.Empty;
            }
            if (!isBondQuote)
            {
                // Only the code, short name and maturity are cleared here; goodstype and
                // goodsSubType keep whatever they held.
                changeOrder.goodsCode = changeOrder.goodsShortName = changeOrder.timeToMaturity = string.Empty;
            }
            if (!isPriceQuote)
            {
                changeOrder.price = null;
            }
            if (!isQtyQuote)
            {
                changeOrder.qty = DEFAUTLSIZE;
            }
            if (!isSettlementQuote)
            {
                // Without a settlement token, both fields fall back to "明天+0", which is also an
                // entry in DefaultSettleArray.
                changeOrder.settlementType = changeOrder.settlementtype2 = "明天+0";
            }
        }

        /// <summary>
        /// 解析交割日
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string AnalysisSettle(string str)
        {
            // A token must contain '+' and no uppercase 'Y' or 'A'. Anything else returns an empty
            // string, which Analysis treats as no settlement.
            if (str.Contains("+") && !str.Contains("Y") && !str.Contains("A"))
            {
                //过滤XXX+XXX
                foreach (var item in this.DefaultSettleArray)
                {
                    if (item.Equals(str))
                    {
                        return str;
                    }
                }

                //过滤9.11+1
                string[] strArr = str.Split(new string[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                // Otherwise the part before the first '+' must be a month.day date and the part
                // after it 0 or 1. For example, "9.11+1" is returned as is, while "9.11+2" and
                // "13.1+0" give an empty string.
                if (strArr != null && strArr.Length > 1 && DateTime.TryParseExact(strArr[0], "M.d", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                {
                    if (strArr[1].Equals("0") || strArr[1].Equals("1"))
                    {
                        return str;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// This instance is created once during type initialisation. The private constructor makes
        /// it the only instance, and it fills DefaultSettleArray before Instance can be read.
        /// </summary>
        private static CreditUnderlineExecRule instance = new CreditUnderlineExecRule();
    }
}
