/*
 * Two plain field containers carry offer-search criteria between callers and hold no logic. String
 * fields start as empty strings, while the arrays, the nullable dates and BankNames start as null.
 */
using System;
using System.Collections.Generic;
using RALMETEC.Bill.Plugin.Model;

namespace RALMETEC.Bill.Plugin.Utils
{
    /// <summary>
    /// 搜报价单的搜索条件
    /// </summary>
    public class searchOfferPo
    {
        #region 字段
        public string Side = "";
        public string Maturitydate = "";
        public string Maturitydate2 = "";
        /// <summary>
        /// Nullable, so an unset date stays null rather than becoming DateTime.MinValue.
        /// </summary>
        public DateTime? StartDate;
        public DateTime? EndDate;
        public string Quotingbank = "";
        public string Broker = "";
        /// <summary>
        /// Unlike the string fields, these arrays are null until assigned, so readers must check
        /// before iterating.
        /// </summary>
        public string[] Acceptbank;
        public string[] Directbank;
        public bool priority = false;//优先看到我的单子
        public bool mybroker = false;//只看我的经纪商的单子
        #endregion
    }

    /// <summary>
    /// 搜报价单的详细条件
    /// </summary>
    public class searchOfferDetailsPo
    {
        #region 字段
        public string offerId = "";
        public string Status = "";
        public string QtyStart = "";
        public string QtyEnd = "";
        public DateTime? Maturitydate;
        public DateTime? Maturitydate2;

        public string Acceptbank = "";
        /// <summary>
        /// The three ChooseStatus fields are strings defaulting to "0", not numbers or booleans.
        /// </summary>
        public string AcceptChooseStatus = "0";
        public string AcceptStr = "";

        public string RelativeArea = "";

        public string Directbank = "";
        public string DirectChooseStatus = "0";
        public string DirectStr = "";

        public string DraweeChooseStatus = "0";
        public string DraweeStr = "";
        public string DraweeQty = "";
        public string DraweeProvince = "";

        public string Brokername = "";

        public DateTime? NoIncMaturitydate;
        public DateTime? NoIncMaturitydate2;

        public List<OrganizationInfoModel> BankNames;

        public bool isAddOrganization = false;
        #endregion
    }
}
