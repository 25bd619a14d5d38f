namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 机构 (CRM institution row). The names are the CRM column names. ToString gives the Chinese
    /// short name, so a box showing the instance shows the institution.
    /// </summary>
    public class CrmInst
    {
        public string idbkey { get; set; }
        public string shortnamecn { get; set; }
        public string shortnameen { get; set; }
        public string instcode { get; set; }
        public string cityvalue { get; set; }
        public string insttypevalue { get; set; }
        public string createtime { get; set; }
        public string updatetime { get; set; }
        public string pinyin { get; set; }
        public string pinyinfull { get; set; }
        public string taglist { get; set; }
        public string id { get; set; }

        public override string ToString()
        {
            return this.shortnamecn;
        }
    }
}
