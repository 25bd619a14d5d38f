/*
 * Carries one organization's id, names and money text. ShortNames derives a list from the
 * short-name text, Clone gives a shallow copy, and ToString shows the full name.
 */
using System;
using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model
{
    public class OrganizationInfoModel : ICloneable
    {
        public int Headbankid { get; set; }
        public string OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public string OrganizationShortName { get; set; }
        public string OrganizationMoney { get; set; }

        /// <summary>
        /// 机构简称列表
        /// </summary>
        public List<string> ShortNames
        {
            // Builds a fresh list on each get, so edits to the list never reach the model. It
            // splits on the ASCII ',' and the full-width '，' and drops empty pieces but does not
            // trim them: 'AB, CD，EF' gives 'AB', ' CD', 'EF', and ',,' gives an empty list. Blank
            // text gives an empty list, and text with neither comma becomes one entry.
            get
            {
                List<string> list = new List<string>();

                if (string.IsNullOrWhiteSpace(OrganizationShortName))
                {
                    return list;
                }

                if (OrganizationShortName.IndexOf(',') != -1 || OrganizationShortName.IndexOf('，') != -1)
                {
                    string[] names = OrganizationShortName.Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries);

                    if (names.Length >= 1)
                    {
                        list = new List<string>(names);
                    }
                    else
                    {
                        list = new List<string>();
                    }
                }
                else
                {
                    list.Add(OrganizationShortName);
                }

                return list;
            }
           
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public override string ToString()
        {
            return this.OrganizationName;
        }
    }
}
