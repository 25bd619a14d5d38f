namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 票据系统参数 (pushed with image). excelImportSetting is the JSON of the Excel header
    /// keywords; settings, confirmDeal, queryBrokerage and queryDcsDeal are JSON arrays of
    /// AccountInfo; billHttpPort is the port of the bill file service on the server host.
    /// </summary>
    public class BillSystemParameter
    {
        public string excelImportSetting { get; set; }
        public string billHttpPort { get; set; }
        public string settings { get; set; }
        public string confirmDeal { get; set; }
        public string queryBrokerage { get; set; }
        public string queryDcsDeal { get; set; }
        public string dcsHttpUrl { get; set; }
    }
}
