namespace RALMETEC.Broker.Plugin.Model.DesignModel
{
    /// <summary>
    /// Institution record for lookup and display; every field is a string, including codes and the
    /// tag and short-name lists, which are carried as single strings and never parsed here.
    /// </summary>
    public class InstitutionalInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Idbkey { get; set; }

        /// <summary>
        /// 简称
        /// </summary>
        public string Shortnamecn { get; set; }

        /// <summary>
        /// 英文简称
        /// </summary>
        public string shortnameen { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        public string instcode { get; set; }

        /// <summary>
        /// 城市类型名称
        /// </summary>
        public string cityvalue { get; set; }

        /// <summary>
        /// 机构类型名称
        /// </summary>
        public string insttypevalue { get; set; }

        /// <summary>
        /// 兑付编码
        /// </summary>
        public string issuer_code { get; set; }

        /// <summary>
        /// 城市分类码
        /// </summary>
        public string citycode { get; set; }

        /// <summary>
        /// 简称拼音
        /// </summary>
        public string pinyin { get; set; }

        /// <summary>
        /// 全称拼音
        /// </summary>
        public string pinyinfull { get; set; }

        /// <summary>
        /// 机构标签列表
        /// </summary>
        public string taglist { get; set; }

        /// <summary>
        /// 机构存单场外报价简称列表
        /// </summary>
        public string bncshortnamelist { get; set; }

        /// <summary>
        /// 机构存单经纪委托报价简称列表
        /// </summary>
        public string instbncshortname { get; set; }

        /// <summary>
        /// 机构二级托管结算所简称列表
        /// </summary>
        public string bcoshortnamelist { get; set; }

        /// <summary>
        /// 机构存单簿记建档简称列表
        /// </summary>
        public string ncdshortnamelist { get; set; }

        /// <summary>
        /// 机构额度简称列表
        /// </summary>
        public string irsshortnamelist { get; set; }
    }
}
