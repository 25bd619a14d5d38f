// Stand-in for the host's CRM row models (RALMETEC.Common.Model.CRM): a contact row of the CRM
// search grids, and the pinyin of an institution.
using System.Collections.Generic;
using System.Linq;

namespace RALMETEC.Common.Model.CRM
{
    public class DataGridDataPo
    {
        public string IdbKey { get; set; }
        public string InstIdbKey { get; set; }
        public string InstName { get; set; }
        public string InstTraderName { get; set; }
        public string TraderName { get; set; }
        public string PinYinFull { get; set; }
        public string Managers { get; set; }
        private List<string> managerList;

        /// <summary>The managers, from the comma-separated Managers unless set.</summary>
        public List<string> ManagerList
        {
            get { return managerList ?? (Managers ?? "").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).ToList(); }
            set { managerList = value; }
        }
    }

    public class CrmInstPo
    {
        public string PinYin { get; set; } = string.Empty;
        public string PinYinFull { get; set; } = string.Empty;
    }
}
