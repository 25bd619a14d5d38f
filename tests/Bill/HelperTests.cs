/*
 * Tests two static helpers of the bill plug-in: the first pinyin letter of a text, and reading
 * Excel date cells into yyyy-MM-dd text.
 */
using RALMETEC.Bill.Plugin.Utils;
using Xunit;

namespace RALMETEC.Tests.Bill
{
    public class HelperTests
    {
        [Fact]
        public void FirstPinyinLetterOfChineseText()
        {
            // Chinese text gives an upper-case letter, Latin text keeps its first letter as is,
            // and empty text gives "1".
            Assert.Equal("Z", ChinesePYHelper.GetFirstPY("中国"));
            Assert.Equal("a", ChinesePYHelper.GetFirstPY("abc"));
            Assert.Equal("1", ChinesePYHelper.GetFirstPY(""));
        }

        /// <summary>
        /// Covers the ISO, slash with repeated time, dotted, compact and Excel serial (45356)
        /// forms; unreadable or null input gives empty text.
        /// </summary>
        [Theory]
        [InlineData("2024-03-05", "2024-03-05")]
        [InlineData("2024/3/5 0:00:00 0:00:00", "2024-03-05")] // parses only once "0:00:00" is taken out
        [InlineData("2024.3.5", "2024-03-05")]
        [InlineData("20240305", "2024-03-05")]
        [InlineData("45356", "2024-03-05")]
        [InlineData("not a date", "")]
        [InlineData(null, "")]
        public void ExcelDatesBecomeIsoDates(string cell, string expected)
        {
            Assert.Equal(expected, DateTimeHelper.Instance.ToDateTime(cell));
        }
    }
}
