using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 授信分组. Action is the pushed change: "1" added, "2"/"4" changed, "3" deleted. GroupName
    /// notifies because a rename updates the shown group in place; ToString gives the name.
    /// </summary>
    public class CreDitGroupingModel : BaseModel
    {
        private string groupName;

        public string GroupId { get; set; }

        public string GroupName
        {
            get { return groupName; }
            set
            {
                groupName = value;
                NotifyPropertyChanged("GroupName");
            }
        }

        public string Action { get; set; }

        /// <summary>
        /// 1-based position in the group list.
        /// </summary>
        public int GroupIndex { get; set; }

        public List<OrganizationInfoModel> OrganizationInfoList { get; set; }

        public string BillRating { get; set; }
        public string BillType { get; set; }
        public string Grouptype { get; set; }

        public override string ToString()
        {
            return this.GroupName;
        }
    }
}
