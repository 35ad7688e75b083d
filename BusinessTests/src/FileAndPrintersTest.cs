/*
 * Exercises the shared-folder business on the live machine: listing shares, opening a folder
 * window and removing a share. ExploreSharedFolder is checked by looking up a top-level window by
 * its title through user32 FindWindow. RemoveShare is checked by first creating a real disk share
 * through the WMI Win32_Share class and deleting the folder afterwards. Setup creates a fresh
 * Machine and business before each test, and TearDown disposes the machine.
 */
using Business;
using Entity;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;

namespace BusinessTests
{
    [TestFixture]
    class FileAndPrintersTest
    {
        private FileAndPrintersBusiness business;

        /// <summary>
        /// FindWindow returns IntPtr.Zero when no top-level window matches, which is the value the
        /// assertion tests against.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        private IntPtr ParenthWnd = new IntPtr(0);
        private string SYSTEM_PATH = Environment.SystemDirectory;

        private Machine machine;

        /// <summary>
        /// A machine that shares nothing yet.
        /// </summary>
        [SetUp]
        protected void Setup()
        {
            machine = new Machine();
            business = new FileAndPrintersBusiness();
        }

        [TearDown]
        protected void TearDown() { machine.Dispose(); }

        [Test]
        public void GetFoldersShared_ReturnsNotNullList()
        {
            List<SharedObjectInfo> list = business.GetInformation();
            Assert.NotNull(list);
        }

        [Test]
        public void ExploreSharedFolder_SystemPathAsParameter_ReturnsWindowOpened()
        {
            business.ExploreSharedFolder(SYSTEM_PATH);
            // A fixed five-second wait gives the window time to open before it is looked up.
            Thread.Sleep(5000);
            // A null class name matches any window class, so only the title is compared.
            ParenthWnd = FindWindow(null, "System32");
            Assert.False(ParenthWnd.Equals(IntPtr.Zero));
        }

        [Test]
        public void RunRemoveShared_SharedFolderAsParameter_ReturnsShareFolderRemoved()
        {
            CreateFakeFolderAndShare();
            // Needs the share created just before; the folder is removed afterwards even if
            // RemoveShare throws or the assertion fails.
            try
            {
                var share = business.RemoveShare("ShareTestFolder");
                Assert.NotNull(share);
            }
            finally
            {
                DeleteFakeFolder();
            }
        }

        private void CreateFakeFolderAndShare()
        {
            Directory.CreateDirectory("C:/ShareTestFolder");
            ManagementClass managementClass = new ManagementClass("Win32_Share");
            ManagementBaseObject inParams = managementClass.GetMethodParameters("Create");
            inParams["Description"] = "Fake folder to test";
            inParams["Name"] = "ShareTestFolder";
            inParams["Path"] = "C:/ShareTestFolder";
            inParams["Type"] = 0x0; // Disk Drive
            ManagementBaseObject outParams = managementClass.InvokeMethod("Create", inParams, null);
            // Win32_Share.Create reports success with a ReturnValue of 0, and any other code stops
            // the test with an exception.
            if ((uint)(outParams.Properties["ReturnValue"].Value) != 0)
            {
                throw new Exception("Unable to share directory.");
            }
        }

        private void DeleteFakeFolder()
        {
            // Directory.Delete without the recursive flag only removes an empty folder, which
            // holds here because nothing is written into it.
            Directory.Delete("C:/ShareTestFolder");
        }
    }
}
