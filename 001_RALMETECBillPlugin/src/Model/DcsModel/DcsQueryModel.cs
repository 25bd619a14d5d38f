/*
 * Defines data shapes for order queries. DcsQueryModel holds product, paging, sorting, strategy
 * and a Params string. DcsQueryDetailsModel holds list-valued filters. DcsQueryResponseModel
 * returns DcsOrderModel records, with its length counts kept as strings.
 */
using RALMETEC.Frame.Utils;
using System.Collections.Generic;
using RALMETEC.Bill.Plugin.Utils.DcsConsts;

namespace RALMETEC.Bill.Plugin.Model.DcsModel
{
    public class DcsQueryModel
    {
        public string productName { get; set; }
        public string Params { get; set; }
        public string pageNum { get; set; }
        public string pageSize { get; set; }
        public string sortedField { get; set; }
        public string strategy { get; set; }
        public string queryType { get; set; }
    }

    public class DcsQueryDetailsModel
    {
        /// <summary>
        /// dateType and market each start with one default entry from these initializers, while the
        /// other filter lists stay null until set.
        /// </summary>
        public List<string> dateType { get; set; } = new List<string>() { "dealTime" };

        public List<string> orderNo { get; set; }
        public List<string> dealStatus { get; set; }
        public List<string> startDate { get; set; }
        public List<string> endDate { get; set; }
        public List<string> billBrokerId { get; set; }
        public List<string> tradeBroker { get; set; }
        public List<string> tradeBankId { get; set; }
        public List<string> market { get; set; } = new List<string>() { "LD" };
    }

    public class DcsQueryResponseModel
    {
        public string method { get; set; }
        public List<DcsOrderModel> result { get; set; }
        public string length { get; set; }
        public string distinctLength { get; set; }
    }
}
