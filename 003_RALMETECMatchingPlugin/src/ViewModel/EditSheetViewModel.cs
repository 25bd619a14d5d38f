/*
 * Backs the dialog that edits or joins one confirmation order. The constructor copies the chosen
 * order into Sheet, and the bound fields edit that copy. The save command sends the copy to the
 * matching service, closes MyWindow and then shows the outcome in a Hint2Win. MyWindow must be
 * assigned before saving, because the save path closes it.
 */
using RALMETEC.Matching.Plugin.Model;
using RALMETEC.Matching.Plugin.Utils;
using RALMETEC.Matching.Plugin.View;
using System.Windows;
using System.Windows.Input;

namespace RALMETEC.Matching.Plugin.ViewModel
{
    /// <summary>
    /// 编辑确认单（mode 0：改价格和数量）或 Join（mode 1：填 Ofr/Bid 方的桥行）
    /// </summary>
    public class EditSheetViewModel : BaseViewModel
    {
        public Window MyWindow { get; set; }

        public string WinTitle { get; private set; }

        /// <summary>
        /// 编辑中的确认单副本；保存成功前不改动表格中的行
        /// </summary>
        public ExecorderModel Sheet { get; private set; }

        public bool IsEdit { get; private set; }

        public bool IsJoin { get; private set; }

        /// <summary>
        /// Each read builds a new command with no CanExecute test, so saving is always enabled.
        /// </summary>
        public ICommand SaveCommand { get { return new RelayCommand(OnSaveExecute); } }

        public EditSheetViewModel(string title, ExecorderModel model, int mode)
        {
            WinTitle = title;
            // Any mode other than 0 or 1 leaves both IsEdit and IsJoin false.
            IsEdit = mode == 0;
            IsJoin = mode == 1;
            // Copies the twelve fields one by one. A field added to ExecorderModel must also be
            // copied here, or it reaches the service with its default value.
            Sheet = new ExecorderModel()
            {
                id = model.id,
                goodscode = model.goodscode,
                tenor = model.tenor,
                price = model.price,
                qty = model.qty,
                ofrbankcode = model.ofrbankcode,
                bidbankcode = model.bidbankcode,
                ofrbankagentcode = model.ofrbankagentcode,
                bidbankagentcode = model.bidbankagentcode,
                ofrbridge = model.ofrbridge,
                bidbridge = model.bidbridge,
                bridgecode = model.bridgecode
            };
        }

        /// <summary>
        /// 以修改（CHANGE）提交；窗口关闭后提示结果
        /// </summary>
        private void OnSaveExecute()
        {
            ExeorderInput input = new ExeorderInput();
            // Both modes send the CHANGE action, as the enum's integer value in text form.
            input.Action = ((int)ActionEnum.CHANGE).ToString();
            input.execorder = Sheet;
            BaseReplyPo result = MatchingCEDASvr.Instance.UpdateExeorder(input);
            // Failure is the default: only a reply that reports success shows the success text, so
            // a null reply from an absent service shows the failure text.
            string msg = WinTitle + "失败";
            if (result != null && result.IsSuccess())
            {
                msg = WinTitle + "成功";
            }
            // The edit window closes before the result is shown, whatever the outcome, so a failed
            // edit has to be started again.
            MyWindow.Close();
            Hint2Win win = new Hint2Win(msg);
            win.ShowDialog();
        }
    }
}
