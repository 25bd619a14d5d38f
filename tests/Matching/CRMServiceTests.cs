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
            Contact("c4", "i3", "O'Neil Bank", "张三丰", "zsf", "zhangsanfeng", "q4", "iq3");
        }

        public void Dispose()
        {
            state.Dispose();
        }

        private static void Contact(params object[] v)
        {
            CRMDataHandler.Instance.Execute("insert into contact (idbkey, instid, instname, namecn, pinyin, pinyinfull, qbid, instqbid) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", v);
        }

        [Theory]
        [InlineData("张三", "c1,c4")]
        [InlineData("lisi", "c2")]
        [InlineData("ww", "c3")]
        [InlineData("O'Neil", "")]
        [InlineData("赵六", "")]
        public void ContactsByNameOrPinyin(string key, string expected)
        {
            var list = CRMService.Instance.GetContactByContactName(key, 100);

            Assert.Equal(expected, string.Join(",", list.Select(x => x.IdbKey).OrderBy(x => x)));
        }

        [Theory]
        [InlineData("工商", "", "c1,c2")]
        [InlineData("工商", "李", "c2")]
        [InlineData("O'Neil", "", "c4")]
        [InlineData("建设", "", "")]
        public void ContactsByInstitution(string inst, string contact, string expected)
        {
            var list = CRMService.Instance.GetContactByInstName(inst, 100, contact);

            Assert.Equal(expected, string.Join(",", list.Select(x => x.IdbKey).OrderBy(x => x)));
        }

        [Fact]
        public void ContactsCarryTheirInstitutionAndQbIds()
        {
            var c = CRMService.Instance.GetContactByContactName("王五", 100).Single();

            Assert.Equal(("王五", "招商银行", "i2", "q3", "iq2"), (c.TraderName, c.InstName, c.InstIdbKey, c.Traderqbid, c.Instqbid));
        }

        [Fact]
        public void DefaultContactsAreLimited()
        {
            Assert.Equal(4, CRMService.Instance.InstContactByContactName(100).Count);
            Assert.Equal(2, CRMService.Instance.InstContactByContactName(2).Count);
        }
    }
}
