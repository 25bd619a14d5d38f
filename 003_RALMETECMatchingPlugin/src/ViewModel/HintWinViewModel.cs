/*
 * Backs a prompt window that shows a serial number and lets the user end a session. The
 * constructor takes the serial number to display and the session id to end. The command sends a
 * term action for that id through MatchingCEDASvr, closes the window and shows the result in a
 * modal Hint2Win.
 */
using RALMETEC.Matching.Plugin.Model;
using RALMETEC.Matching.Plugin.Utils;
using RALMETEC.Matching.Plugin.View;
using System;
using System.Windows;
using System.Windows.Input;

namespace RALMETEC.Matching.Plugin.ViewModel
{
    public class HintWinViewModel : BaseViewModel
    {
        public Window MyWindow { get; set; }
        private string serialNo;
        public string SerialNo
        {
            get { return serialNo; }
            set { Set(() => SerialNo, ref serialNo, value); }
        }
        public string SessionID;
        private string winTitle;
        public string WinTitle
        {
            get { return winTitle; }
            set { Set(() => WinTitle, ref winTitle, value); }
        }
        public ICommand TerminationCommand { get { return new RelayCommand(OnTerminationExecute); } }
        /// <summary>
        /// 终止Session
        /// </summary>
        private void OnTerminationExecute()
        {
            MatchingModel request = new MatchingModel();
            // The action is sent as the numeric value of SessionUtils.term, written as a string.
            request.Action = ((int)SessionUtils.term).ToString();
            request.id = SessionID;
            var result = MatchingCEDASvr.Instance.addSession(request);
            string text = "终止Session失败";
            if (result != null && result.IsSuccess())
            {
                text = "终止Session成功";
            }
            // MyWindow must be set before the command runs. The window closes whether or not the
            // termination succeeded.
            MyWindow.Close();
            Hint2Win hint1Win = new Hint2Win(text);
            hint1Win.ShowDialog();
        }
        public HintWinViewModel(string id,string seId)
        {
            WinTitle = "提示";
            SerialNo = id;
            SessionID = seId;
        }
    }
}
