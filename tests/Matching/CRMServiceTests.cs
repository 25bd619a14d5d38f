using System;
using System.Linq;
using RALMETEC.Common.CRM;
using RALMETEC.Matching.Plugin.Utils;
using Xunit;

namespace RALMETEC.Tests.Matching
{
    [Collection("bus")]
    public class CRMServiceTests : IDisposable
    {
        private readonly SharedState state = new SharedState();

        public CRMServiceTests()
        {
            CRMDataHandler.Instance.DatabaseFile = state.TempFile(".db");
            Contact("c1", "i1", "工商银行", "张三", "zs", "zhangsan", "q1", "iq1");
            Contact("c2", "i1", "工商银行", "李四", "ls", "lisi", "q2", "iq1");
            Contact("c3", "i2", "招商银行", "王五", "ww", "wangwu", "q3", "iq2");
        }

        public void Dispose()
        {
            state.Dispose();
        }

        private static void Contact(params object[] v)
        {
            CRMDataHandler.Instance.Execute("insert into contact (idbkey, instid, instname, namecn, pinyin, pinyinfull, qbid, instqbid) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", v);
        }

        [Fact]
        public void GroupEditorFindsContactsWithTheirInstitutionAndQbIds()
        {
            var c = CRMService.Instance.GetContactByContactName("王五", 100).Single();
            var byInst = CRMService.Instance.GetContactByInstName("工商", 100, "李");

            Assert.Equal(("c3", "王五", "招商银行", "i2", "q3", "iq2"), (c.IdbKey, c.TraderName, c.InstName, c.InstIdbKey, c.Traderqbid, c.Instqbid));
            Assert.Equal("c2", byInst.Single().IdbKey);
            Assert.Equal(2, CRMService.Instance.InstContactByContactName(2).Count);
        }
    }
}
