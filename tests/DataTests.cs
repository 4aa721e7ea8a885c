/*
 * Tests the CSV export, the pipe-separated sync export and import, the JSON-to-EventMember mapping
 * and DataComparer. Each test starts from the fixture that Kiosk.Reset restores.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using brasalio;
using brasalio.common;
using LitJson;
using Xunit;

namespace tests
{
    public class DataTests
    {
        public DataTests()
        {
            Kiosk.Reset();
        }

        [Fact]
        public void CsvExportWritesEverySignin()
        {
            BrasalioConsole.AddSigninState("M1", Kiosk.Member1, "总签到", "2026-12-14 09:00:00");
            string[] lines = File.ReadAllLines(BrasalioConsole.ExportCsvData());
            // The header may begin with a byte-order mark, which is stripped before comparing; the
            // sync date column follows the sign-in date.
            Assert.Equal("机器名称,门票编号,会场名称,签到时间,同步时间", lines[0].TrimStart('\uFEFF'));
            Assert.StartsWith("M1," + Kiosk.Member1 + ",总签到,2026-12-14 09:00:00,", lines[1]);
            // The file holds the header plus one row, for the single sign-in.
            Assert.Equal(2, lines.Length);
        }

        [Fact]
        public void SyncDataImportsOnce()
        {
            BrasalioConsole.AddSigninState("M1", Kiosk.Member1, "总签到", "2026-12-14 09:00:00");
            BrasalioConsole.AddSigninState("M1", Kiosk.Member2, "总签到", "2026-12-14 11:00:00");
            // Only sign-ins after the given time are exported, as machine, ticket, venue and date
            // joined by '|' with a trailing "__" field; an empty argument exports all of them.
            Assert.Equal("M1|" + Kiosk.Member2 + "|总签到|2026-12-14 11:00:00|__", BrasalioConsole.ExportSyncData("2026-12-14 10:00:00"));
            string all = BrasalioConsole.ExportSyncData("");

            // Emptying the table lets the same export be imported into an empty store.
            DataAccess.Exec("delete from signin");
            int total;
            // The first import adds both rows and reports 2 read. Importing again adds none,
            // because each sign-in already exists. An empty string also adds none.
            Assert.Equal(2, BrasalioConsole.ImportSyncData(all, out total));
            Assert.Equal(2, total);
            Assert.Equal(0, BrasalioConsole.ImportSyncData(all, out total));
            Assert.Equal(2, Kiosk.Count("select count(*) from signin"));
            Assert.Equal(0, BrasalioConsole.ImportSyncData("", out total));
        }

        [Fact]
        public void JsonBecomesAnEventMember()
        {
            // Every value is a string, so the mapping has to parse the numbers, dates and booleans
            // itself.
            JsonData json = JsonMapper.ToObject(
                "{\"id\":\"7\",\"name\":\"张三\",\"email\":\"null\",\"coupon\":\"x\",\"payState\":\"300\",\"eventID\":\"2\",\"createDate\":\"2026-12-14 09:00:00\",\"sex\":\"true\"}");
            var member = json.ToEventMember();
            Assert.Equal(7, member.id);
            Assert.Equal("张三", member.name);
            // The text "null" becomes null, absent keys stay null, and "x" for an int? property
            // becomes null.
            Assert.Null(member.email);
            Assert.Null(member.mobile);
            Assert.Null(member.coupon);
            Assert.Null(member.orderid);
            Assert.Null(member.emailNotice);
            // 300 does not fit in payState's byte, and the test expects 0.
            Assert.Equal(0, member.payState);
            Assert.Equal(2, member.eventID);
            Assert.Equal(new System.DateTime(2026, 12, 14, 9, 0, 0), member.createDate);
            Assert.True(member.sex);
        }

        [Fact]
        public void DataComparerKeepsOneRowPerValue()
        {
            using (DataGridView grid = new DataGridView())
            {
                grid.Columns.Add("regcode", "regcode");
                grid.Columns.Add("name", "name");
                grid.Rows.Add("A", "1");
                grid.Rows.Add("B", "1");
                grid.Rows.Add("A", "2");
                var rows = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ToList();
                // Rows count as equal when the chosen column matches. Column 0 holds A, B, A and
                // column 1 holds 1, 1, 2, so each gives two distinct rows.
                Assert.Equal(2, rows.Distinct(new DataComparer(0)).Count());
                Assert.Equal(2, rows.Distinct(new DataComparer(1)).Count());
            }
        }
    }
}
