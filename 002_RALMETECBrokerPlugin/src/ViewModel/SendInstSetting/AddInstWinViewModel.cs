/*
 * Backs a window that searches CRM institutions by name and adds the checked ones to an issue
 * group. SetInstSearchData replaces the list with up to 20 matches. CheckAllInst toggles every
 * entry, and DoAddInst sends the ids of the checked entries for GroupId in one server request.
 */
using RALMETEC.Broker.Plugin.CRM;
using RALMETEC.Broker.Plugin.Model.SendOrderSetting;
using RALMETEC.Broker.Plugin.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace RALMETEC.Broker.Plugin.ViewModel.SendInstSetting
{
    public class AddInstWinViewModel : BaseViewModel
    {
        public ObservableCollection<InstInfoViewModel> InstInfoViewModels { get; set; } = new ObservableCollection<InstInfoViewModel>();

        public AddInstWinViewModel(string groupId)
        {
            this.GroupId = groupId;
        }

        public string GroupId { get; set; }

        public void SetInstSearchData(string searchKey)
        {
            // Each search clears the list, so checks from earlier results are lost.
            var dataList = CRMService.Instance.GetAllInstByNameFuall(searchKey, 20);
            InstInfoViewModels.Clear();
            if (dataList.Count > 0)
            {
                foreach (var data in dataList)
                {
                    InstInfoViewModels.Add(new InstInfoViewModel() { InstId = data.Idbkey, InstShortName = data.Shortnamecn });
                }
            }
        }

        public async Task<Model.BaseReplyPo> DoAddInst()
        {
            // With no search results the method returns null without contacting the server.
            if (InstInfoViewModels.Count > 0)
            {
                List<string> instIds = new List<string>(InstInfoViewModels.Count);
                foreach (var model in InstInfoViewModels)
                {
                    // If results exist but none are checked, the request is still sent, with an
                    // empty id list.
                    if (model.Selected)
                    {
                        instIds.Add(model.InstId);
                    }
                }
                // OperateType is fixed at 1 for this window's requests.
                var request = new IssueGroupInstSettingRequest() { OperateType = 1, GroupId = GroupId, InstIdList = instIds };
                return await BrokerCEDAServer.Instance.UpdateIssueGroupInstSetting(request);
            }
            return null;
        }

        public void CheckAllInst(bool checkAll)
        {
            foreach (var vm in InstInfoViewModels)
            {
                vm.Selected = checkAll;
            }
        }

    }


    /// <summary>
    /// One search result. InstId is what gets sent, and Selected tracks the checkbox.
    /// </summary>
    public class InstInfoViewModel : BaseViewModel
    {
        public string InstId { get; set; }

        private string instShortName;
        public string InstShortName
        {
            get => instShortName;
            set => SetProperty(ref instShortName, value);
        }

        private bool selected;
        public bool Selected
        {
            get => selected;
            set => SetProperty(ref selected, value);
        }

    }







}
