/*
 * Holds one list of strings per named field, from ExportKeywords to Adjust. No property has an
 * initializer, so every list starts null and must be assigned before anything is added to it.
 */
using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model
{
    public class SettingParameter
    {
        public List<string> ExportKeywords { get; set; }


        public List<string> Billid { get; set; }

        public List<string> Issuedate { get; set; }

        public List<string> Maturitydate { get; set; }

        public List<string> Qty { get; set; }
        public List<string> Drawee { get; set; }

        public List<string> Draweeinstid { get; set; }
        public List<string> Payee { get; set; }

        public List<string> Payeeinstid { get; set; }

        public List<string> Acceptbank { get; set; }

        public List<string> Acceptbanknum { get; set; }

        public List<string> Directbank { get; set; }

        public List<string> Directbanknum { get; set; }

        public List<string> Adjust { get; set; }

    }
}
