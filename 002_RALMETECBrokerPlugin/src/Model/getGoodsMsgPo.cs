/*
 * Extends BaseReplyPo with a list of GoodsPo records and an int TotalSize. Each GoodsPo is a flat
 * set of string fields plus an int Sorting.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model
{
    public class GoodsMsgPo : BaseReplyPo
    {
        public List<GoodsPo> Datas;
        public int TotalSize;
    }

    public class GoodsPo
    {
        public string CreateTime;
        public string GoodsCode;
        public string GoodsShortname;
        public string Id;
        public int Sorting;
        public string Status;
        public string Goodstype;
        public string Subtype;

        /// <summary>
        /// Unlike the other members of GoodsPo, FRNIndexID is an auto-property, not a field.
        /// </summary>
        public string FRNIndexID{get;set;}
    }
}
