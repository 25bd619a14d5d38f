/*
 * Tests the shared matching handler. Data pushed before Start reaches the tabs when Start runs,
 * later pushes raise the matching events, and an empty session list or cleardata resets the next
 * session number. It also covers the group manager's member filter. Because the handler is a
 * singleton, the constructor saves its five data items and Dispose restores them and removes every
 * listener added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ats.Foundation.Message;
using RALMETEC.Matching.Plugin.Model;
using RALMETEC.Matching.Plugin.Utils;
using RALMETEC.Matching.Plugin.ViewModel;
using Xunit;

namespace RALMETEC.Tests.Matching
{
    [Collection("bus")]
    public class MatchingHandlerTests : IDisposable
    {
        private readonly MatchingHandler handler = MatchingHandler.Instance;
        /// <summary>
        /// Each event raised is recorded as name:value in order, so a test can compare the whole
        /// sequence.
        /// </summary>
        private readonly List<string> heard = new List<string>();
        /// <summary>
        /// Each action undoes one change to the handler's listeners; Dispose runs all of them.
        /// </summary>
        private readonly List<Action> unhook = new List<Action>();
        private readonly (List<MatchingModel>, List<GroupTotalModel>, List<ParameterModel>, List<SessionExeOrderModel>, string) data;

        public MatchingHandlerTests()
        {
            // The tuple holds references to the handler's lists, not copies of them.
            data = (handler.MatchingData, handler.GroupTotalData, handler.ParameterData, handler.SessionExeOrderData, handler.NextSessionID);
        }

        /// <summary>Unhooks the test's listeners and puts back the handler's data.</summary>
        public void Dispose()
        {
            unhook.ForEach(u => u());
            (handler.MatchingData, handler.GroupTotalData, handler.ParameterData, handler.SessionExeOrderData, handler.NextSessionID) = data;
        }

        /// <summary>Listens to every event of the handler, noting its name and what it carried.</summary>
        private void Listen()
        {
            // Each listener records a count, id, status or name, so the assertions show what each
            // event carried.
            Action<List<MatchingModel>> jk = l => heard.Add("jk:" + l.Count), pp = l => heard.Add("pp:" + l.Count);
            Action<MatchingModel> mjk = m => heard.Add("Modeljk:" + m.id), mpp = m => heard.Add("Modelpp:" + m.id), wc = m => heard.Add("ppwc:" + m.status);
            Action<Sessiondetail> send = d => heard.Add("SendSession:" + d.sessionorders.Count), exe = d => heard.Add("Exeorder:" + d.execorders.Count);
            Action<List<SessionExeOrderModel>> exes = l => heard.Add("exeorders:" + l.Count);
            Action<SessionExeOrderModel> ex1 = m => heard.Add("exeorder:" + m.sessionName);
            Action<List<GroupTotalModel>> group = l => heard.Add("GroupEdit:" + l.Count);
            Action<List<ParameterModel>> p1 = l => heard.Add("Parameter:" + l.Count), p2 = l => heard.Add("Parameter2:" + l.Count);
            handler.OnSessionjk += jk; handler.OnSessionpp += pp;
            handler.OnSessionModeljk += mjk; handler.OnSessionModelpp += mpp; handler.OnSessionModelppwc += wc;
            handler.OnSendSession += send; handler.OnExeorder += exe;
            handler.OnSessionexeorders += exes; handler.OnSessionexeorder += ex1;
            handler.OnGroupEdit += group; handler.OnParameter += p1; handler.OnParameter2 += p2;
            // Removal reuses the same delegate instances; new lambdas would not match and would
            // stay subscribed.
            unhook.Add(() =>
            {
                handler.OnSessionjk -= jk; handler.OnSessionpp -= pp;
                handler.OnSessionModeljk -= mjk; handler.OnSessionModelpp -= mpp; handler.OnSessionModelppwc -= wc;
                handler.OnSendSession -= send; handler.OnExeorder -= exe;
                handler.OnSessionexeorders -= exes; handler.OnSessionexeorder -= ex1;
                handler.OnGroupEdit -= group; handler.OnParameter -= p1; handler.OnParameter2 -= p2;
            });
        }

        /// <summary>
        /// Sessions start with an empty detail list.
        /// </summary>
        private static MatchingModel Session(string id, int seq, string status)
        {
            return new MatchingModel { id = id, seq = seq, status = status, sessiondetails = new List<Sessiondetail>() };
        }

        [Fact]
        public void RemovingAMemberWhileTheMemberFilterIsOnKeepsTheHiddenMembers()
        {
            // The view model drops its group handler only when its window closes, so the test
            // puts the handler's listeners back itself.
            var groupEdit = typeof(MatchingHandler).GetField(nameof(MatchingHandler.OnGroupEdit), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            object listeners = groupEdit.GetValue(handler);
            // Restoring the saved list drops whatever the view model subscribed, without needing
            // the view model's window.
            unhook.Add(() => groupEdit.SetValue(handler, listeners));
            using var state = new SharedState();
            // The CRM database points at a fresh temp file, which SharedState deletes, and one
            // contact is inserted into it.
            RALMETEC.Common.CRM.CRMDataHandler.Instance.DatabaseFile = state.TempFile(".db");
            RALMETEC.Common.CRM.CRMDataHandler.Instance.Execute("insert into contact (namecn, instname) values (@p0, @p1)", "C1", "Inst");
            var members = new List<GroupUserModel> { new GroupUserModel { bankagentcode = "A1" }, new GroupUserModel { bankagentcode = "A2" }, new GroupUserModel { bankagentcode = "B1" } };
            handler.GroupTotalData = new List<GroupTotalModel> { new GroupTotalModel { id = "3", groupname = "群发组1", groupUser = members } };
            var groups = new GroupManageViewModel();

            // With filter "A" only A1 and A2 are listed, so the first listed member, A1, is the
            // one checked and deleted.
            groups.SearchText1 = "A";
            groups.GroupMemberList[0].IsCheck = true;
            groups.DeleteGroupMemberCommand.Execute(null);

            // The member B1, hidden by the filter, survives the delete alongside A2.
            Assert.Equal(new[] { "A2", "B1" }, groups.SelectGroup.GroupMembers.Select(m => m.MemberNm));
        }

        [Fact]
        public void TheCurrentDataReachTheTabsWhenThePushesStart()
        {
            // Sessions, groups and parameters are published before Start, and listening begins
            // only after them, so the events heard come from Start alone.
            MessageBus.Publish(MatchingHandler.Topic_Sessions, new List<MatchingModel> { Session("s1", 3, "1"), Session("s2", 7, "0") });
            MessageBus.Publish(MatchingHandler.Topic_Group, new List<GroupTotalModel> { new GroupTotalModel { id = "3", groupname = "群发组1", groupUser = new List<GroupUserModel>() } });
            MessageBus.Publish(MatchingHandler.Topic_Parameter, new List<ParameterModel> { new ParameterModel { goodscode = "NCD", tenors = new List<string> { "1M", "3M" } } });
            Listen();

            handler.Start();

            // Start raises both session events with 2 sessions, then the group event and both
            // parameter events.
            Assert.Equal(new[] { "jk:2", "pp:2", "GroupEdit:1", "Parameter:1", "Parameter2:1" }, heard);
            Assert.Equal(new[] { "s1", "s2" }, handler.MatchingData.ConvertAll(x => x.id));
            // 7 is both the highest and the last seq pushed, and the next id is 8.
            Assert.Equal("8", handler.NextSessionID);
            Assert.Equal("群发组1", handler.GroupTotalData[0].groupname);
            Assert.Equal(new[] { "1M", "3M" }, handler.ParameterData[0].tenors);
        }

        [Fact]
        public void PushedChangesRaiseTheTabsEvents()
        {
            // Start runs before Listen, so only the pushes below are heard.
            handler.Start();
            Listen();

            // One session push raises both model events with its id and the ppwc event with its
            // status "4".
            MessageBus.Publish(MatchingHandler.Topic_Session, Session("s9", 9, "4"));
            // One detail push raises SendSession with its 1 session order and Exeorder with its 2
            // confirmations.
            MessageBus.Publish(MatchingHandler.Topic_Sessiondetail, new Sessiondetail
            {
                id = "d1",
                sessionorders = new List<Sessionorder> { new Sessionorder { id = "o1", qty = 5, status = "0" } },
                execorders = new List<Execorder> { new Execorder { id = "e1", qty = 5 }, new Execorder { id = "e2", qty = 1 } }
            });
            MessageBus.Publish(MatchingHandler.Topic_Exeorder, new SessionExeOrderModel { sessionName = "Session 9", execordersList = new List<ExecorderModel>() });

            Assert.Equal(new[] { "Modeljk:s9", "Modelpp:s9", "ppwc:4", "SendSession:1", "Exeorder:2", "exeorder:Session 9" }, heard);
        }

        [Fact]
        public void AnEmptySessionListStartsTheSerialNumbersAtOne()
        {
            handler.Start();
            MessageBus.Publish(MatchingHandler.Topic_Sessions, new List<MatchingModel> { Session("s1", 4, "1") });
            // The list arrives as the JSON text "[]"; the test expects the handler to read it as
            // empty and reset the number to 1.
            MessageBus.Publish(MatchingHandler.Topic_Sessions, "[]");

            Assert.Empty(handler.MatchingData);
            Assert.Equal("1", handler.NextSessionID);
        }

        [Fact]
        public void ClearDataEmptiesTheDaysSessionsAndConfirmationsButKeepsGroupsAndParameters()
        {
            handler.Start();
            MessageBus.Publish(MatchingHandler.Topic_Sessions, new List<MatchingModel> { Session("s1", 4, "1") });
            MessageBus.Publish(MatchingHandler.Topic_Group, new List<GroupTotalModel> { new GroupTotalModel { id = "3", groupUser = new List<GroupUserModel>() } });
            MessageBus.Publish(MatchingHandler.Topic_Parameter, new List<ParameterModel> { new ParameterModel { goodscode = "NCD", tenors = new List<string>() } });
            // The confirmations are set directly rather than pushed, so cleardata is the only
            // thing that empties them.
            handler.SessionExeOrderData = new List<SessionExeOrderModel> { new SessionExeOrderModel() };
            Listen();

            handler.cleardata();

            // cleardata raises the two session events and the confirmations event with zero
            // counts, and no group or parameter event.
            Assert.Equal(new[] { "jk:0", "pp:0", "exeorders:0" }, heard);
            Assert.Empty(handler.MatchingData);
            Assert.Empty(handler.SessionExeOrderData);
            // The next number returns to 1 even though a session with seq 4 was loaded.
            Assert.Equal("1", handler.NextSessionID);
            Assert.Single(handler.GroupTotalData);
            Assert.Single(handler.ParameterData);
        }
    }
}
