using RALMETEC.Common.Model.CRM;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// CRM 联系人，带联系人及其机构的 qb id
    /// </summary>
    public class CRMContactModel : DataGridDataPo
    {
        public string Traderqbid { get; set; }
        public string Instqbid { get; set; }
    }
}
