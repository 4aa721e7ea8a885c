/*
 * Checks three helpers. The first is the search form resolved from the Autofac container, whose
 * SearchMember calls are logged with their result. The second is role-based button rights, and the
 * third is millimeter-to-pixel conversion.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autofac;
using brasalio;
using brasalio.model;
using brasalio.uc;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace tests
{
    public class SearchTests
    {
        [Fact]
        public void ContainerSearchIsIntercepted()
        {
            Kiosk.Reset();
            MemoryTarget log = new MemoryTarget { Layout = "${message}" };
            // An in-memory NLog target at Info level captures the messages, so the test can read
            // what the intercepted search wrote.
            SimpleConfigurator.ConfigureForTargetLogging(log, LogLevel.Info);
            using (search form = BrasalioConsole.container.Resolve<search>())
            {
                Assert.Contains("姓名：张三\n", form.SearchMember("张"));
                Assert.Equal("未找到会员", form.SearchMember("赵六"));
            }
            // Each logged line is "SearchMember(query)：result", one per call, in call order.
            string[] lines = log.Logs.Where(l => l.StartsWith("SearchMember(")).ToArray();
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("SearchMember(张)：姓名：张三", lines[0]);
            Assert.Equal("SearchMember(赵六)：未找到会员", lines[1]);
        }

        [Fact]
        public void AuthorityFollowsTheRoleRights()
        {
            Control button = new Control { Name = "btnExport" };
            // With no role, every control is denied.
            BrasalioConsole.role = null;
            Assert.False(BrasalioConsole.IsAuthority(button));
            // Rights are a comma-separated list of control names, matched against the control's
            // Name.
            BrasalioConsole.role = new Role { rights = "btnSearch,btnExport" };
            Assert.True(BrasalioConsole.IsAuthority(button));
            button.Name = "btnMusic";
            Assert.False(BrasalioConsole.IsAuthority(button));
        }

        [Fact]
        public void MillimetersFollowTheDpi()
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                Assert.Equal(g.DpiX * 10 / 25.4, CheckDPI.MillimetersToPixelsWidth(10), 6);
        }
    }
}
