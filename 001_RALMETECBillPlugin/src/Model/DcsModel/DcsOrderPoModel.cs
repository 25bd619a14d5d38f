/*
 * Carries a method name, a result string and a list of DcsOrderModel records, with no behaviour.
 */
using RALMETEC.Frame.Utils;
using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model.DcsModel
{
    public class DcsOrderPoModel
    {
        public string method { get; set; }
        public string result { get; set; }
        public List<DcsOrderModel> DcsOrderModel { get; set; }

    }
}
