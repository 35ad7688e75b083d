/*
 * Tests the large-enterprise business against a custom menu folder that Setup writes into the
 * machine stub and registers under HKEY_LOCAL_MACHINE, so the business can find it through the
 * registry value. TearDown deletes the registry key before disposing the machine, which undoes
 * both steps of Setup. The tests read the menu back, check that XML comments in the menu file
 * produce no tabs or items, and check single flags in a long value.
 */
using Business;
using Entity;
using Microsoft.Win32;
using NUnit.Framework;
using System;
using System.IO;
using System.Linq;
using System.Management;

namespace BusinessTests
{
    [TestFixture]
    public class LargeEnterpriseTests
    {
        LargeEnterpriseBusiness business;
        Machine machine;
        string key;

        /// <summary>
        /// The custom folder named in the registry holds one tab with one web link.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            // The tab label $(Tools) has a matching Tools entry in the en_US resources file
            // written alongside it.
            machine = new Machine().Write("custom/resources/en_US/resources.xml", "<resources><Tools>Tools</Tools></resources>")
                .Write("custom/Custom.xml", "<menu><tab id=\"tools\" label=\"$(Tools)\"><item id=\"web\" type=\"url\" command=\"http://localhost/\"/></tab></menu>");
            // On a 64-bit system the key goes under Wow6432Node, the registry view used by 32-bit
            // programs.
            key = (InitialValuesBusiness.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\") + @"Evritra\Evritra Solution Center\Customizations";
            // CreateSubKey opens the key if it already exists, and writing under LocalMachine
            // needs administrator rights.
            Registry.LocalMachine.CreateSubKey(key).SetValue("CustomFolder", Path.Combine(machine.StubsData, "custom"));
            business = new LargeEnterpriseBusiness();
        }

        [TearDown]
        public void TearDown()
        {
            Registry.LocalMachine.DeleteSubKeyTree(key);
            machine.Dispose();
        }

        /// <summary>
        /// Uses the custom menu settings of the machine; tabs and items are checked only if
        /// present.
        /// </summary>
        [Test]
        public void GetInformation_ReturnsValidInfo()
        {
            var info = business.GetInformation();
            Assert.NotNull(info);
            Assert.NotNull(info.customMenu);
            foreach (var tab in info.customMenu.Tabs)
            {
                Assert.IsNotNullOrEmpty(tab.Id);
                foreach (var menu in tab.MenuItems)
                {
                    Assert.NotNull(menu);
                    // Items flagged with HasError are only checked for being non-null.
                    if (!menu.HasError)
                    {
                        Assert.IsNotNullOrEmpty(menu.Id);
                        Assert.IsNotNullOrEmpty(menu.Command);
                        Assert.IsNotNullOrEmpty(menu.Type);
                    }
                }
            }
        }

        [Test]
        public void GetInformation_CommentsInTheMenuFile_Skipped()
        {
            machine.Write("custom/Custom.xml", "<menu><!-- tabs --><tab id=\"tools\" label=\"$(Tools)\"><!-- items --><item id=\"web\" type=\"url\" command=\"http://localhost/\"/></tab></menu>");

            var menu = business.GetInformation().customMenu;
            Assert.False(menu.HasErrors);
            // Tabs are joined with '|' and each tab's items with ',', so "tools:web" means one tab
            // holding one item, with neither comment turned into an entry.
            Assert.AreEqual("tools:web", string.Join("|", menu.Tabs.Select(t => t.Id + ":" + string.Join(",", t.MenuItems.Select(i => i.Id)))));
        }

        [Test]
        public void IsFlagEnabled_ReturnsValidInfo()
        {
            // 12884901888 is 3 × 2^32, so only bits 32 and 33 are set, both beyond the range of a
            // 32-bit int.
            long flags = 12884901888;
            Assert.True(business.IsFlagEnabled(flags, CustomFlagsEnum.Support_ShowSupport));
            Assert.True(business.IsFlagEnabled(flags, CustomFlagsEnum.Support_ShowWarranty));

            // 9216 is 8192 + 1024, which sets bits 13 and 10; two flags are expected to be set and
            // a third clear.
            flags = 9216;
            Assert.True(business.IsFlagEnabled(flags, CustomFlagsEnum.System_ShowSoftwareUpdateAlert_SA));
            Assert.True(business.IsFlagEnabled(flags, CustomFlagsEnum.System_ShowSystem));
            Assert.False(business.IsFlagEnabled(flags, CustomFlagsEnum.System_ShowSystemInformation));
        }
    }
}
