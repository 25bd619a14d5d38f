/*
 * Holds query fields for looking up historical orders, all strings except the decimal pageNum and
 * pageSize.
 */
using System;

namespace RALMETEC.Broker.Plugin.Model
{
    public class HisOrderRequestPo
    {
        public String startDate;
        public String endDate;
        public decimal pageNum;

        /// <summary>
        /// pageSize stays 200 unless the caller sets it, while pageNum starts at zero.
        /// </summary>
        public decimal pageSize = 200;
        public String ownOrder;
        public String bondCode;
        public String bankId;
        public String bankAgentId;
        public string sortDirection;
        public string sortField;

        public string maturityOrder;
    }
}
