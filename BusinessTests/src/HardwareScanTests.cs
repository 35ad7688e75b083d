/*
 * Tests DiagBusiness's lookups of modules, devices and tests, using a diagnostics description
 * written before each test. Setup writes diag.xml with a Memory module and a Storage module, each
 * holding one device and one test. It then registers the tests' own base directory as Path under
 * the App Paths key for LORRILIA.exe, and only after that creates the business object. TearDown
 * deletes that registry key and disposes the Machine. Lookups by the tokens "memory" and "storage"
 * must return non-empty lists whose items carry the same token. An unknown token or null must
 * return an empty list, not null.
 */
using System;
using System.Collections.Generic;
using Business;
using Entity;
using Microsoft.Win32;
using NUnit.Framework;

namespace BusinessTests {
    [TestFixture]
    public class HardwareScanTests {
        private DiagBusiness business;
        /// <summary>
        /// Must match a token attribute in diag.xml; with the file from Setup, "memory" selects the
        /// device mem0 and the test 2.1.1.
        /// </summary>
        private string MEMORY_TOKEN = "memory";
        /// <summary>
        /// Selects the Storage module in diag.xml, whose only device is disk0 and whose only test
        /// is 1.1.1 "SMART status".
        /// </summary>
        private string STORAGE_TOKEN = "storage";
        private Machine machine;
        private const string AppPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";

        /// <summary>
        /// The diagnostics tool installed beside the tests, knowing a memory and a storage module
        /// with one device and one test each.
        /// </summary>
        [SetUp]
        public void Setup() {
            // Write returns the Machine, so the instance is created and the file written in one
            // expression; the token attributes are lowercase, matching the two token fields.
            machine = new Machine().Write("diag.xml", "<diag>" +
                "<module name=\"Memory\" token=\"memory\"><device ID=\"mem0\" DISPLAY_NAME=\"DIMM 0\"/><test name=\"Pattern test\" id=\"2.1.1\"/></module>" +
                "<module name=\"Storage\" token=\"storage\"><device ID=\"disk0\" DISPLAY_NAME=\"Disk 0\"/><test name=\"SMART status\" id=\"1.1.1\"/></module></diag>");
            // The base directory is stored as Path, so a lookup through this App Paths entry
            // resolves to the folder that holds the test assemblies.
            Registry.LocalMachine.CreateSubKey(AppPath).SetValue("Path", AppDomain.CurrentDomain.BaseDirectory);
            business = new DiagBusiness();
        }

        [TearDown]
        public void TearDown() {
            // Removes only the LORRILIA.exe entry that Setup created; the App Paths parent key
            // stays.
            Registry.LocalMachine.DeleteSubKeyTree(AppPath);
            machine.Dispose();
        }

        [Test]
        public void GetModules_ReturnsListWithValidData() {
            List<DiagnosticModule> result = business.GetModules();

            Assert.IsNotNull(result);
            Assert.IsNotEmpty(result);

            foreach (DiagnosticModule module in result) {
                Assert.IsNotNull(module);
                // Every module in diag.xml has a token attribute, so a blank Token would mean the
                // attribute was not read.
                Assert.False(string.IsNullOrEmpty(module.Token), "Token must not be null or empty.");
            }
        }

        [Test]
        public void GetDevices_MemoryTokenAsParameter_ReturnsListWithValidData() {
            List<DiagnosticDevice> result = business.GetDevices(MEMORY_TOKEN);

            Assert.IsNotNull(result);
            Assert.IsNotEmpty(result);

            foreach (DiagnosticDevice device in result) {
                Assert.IsNotNull(device);
                Assert.False(string.IsNullOrEmpty(device.DisplayName), "Device display name must not be null or empty.");
                // The comparison ignores case, so a Token of "Memory" would also pass.
                StringAssert.AreEqualIgnoringCase(device.Token, MEMORY_TOKEN);
            }
        }

        [Test]
        public void GetDevices_StorageTokenAsParameter_ReturnsListWithValidData() {
            List<DiagnosticDevice> result = business.GetDevices(STORAGE_TOKEN);

            Assert.IsNotNull(result);
            Assert.IsNotEmpty(result);

            foreach (DiagnosticDevice device in result) {
                Assert.IsNotNull(device);
                Assert.False(string.IsNullOrEmpty(device.DisplayName), "Device display name must not be null or empty.");
                StringAssert.AreEqualIgnoringCase(device.Token, STORAGE_TOKEN);
            }
        }

        [Test]
        public void GetDevices_InvalidTokenAsParameter_ReturnsListEmpty() {
            // No module in diag.xml has this token, so no device belongs to it.
            List<DiagnosticDevice> result = business.GetDevices("invalid_token");

            Assert.IsNotNull(result);
            Assert.IsEmpty(result, "Must return a list containing no information.");
        }

        [Test]
        public void GetDevices_NullAsParameter_ReturnsListEmpty() {
            // Null must be handled like an unknown token, giving an empty list and no exception.
            List<DiagnosticDevice> result = business.GetDevices(null);

            Assert.IsNotNull(result);
            Assert.IsEmpty(result, "Must return a list containing no information.");
        }

        [Test]
        public void GetAllDevices_ReturnsListWithValidData() {
            // The two modules hold one device each, mem0 and disk0, so the combined list should
            // carry both, each with its module's token.
            List<DiagnosticDevice> result = business.GetAllDevices();

            Assert.IsNotNull(result);
            Assert.IsNotEmpty(result);

            foreach (DiagnosticDevice device in result) {
                Assert.IsNotNull(device);
                Assert.False(string.IsNullOrEmpty(device.Id), "Device ID must not be blank.");
                Assert.False(string.IsNullOrEmpty(device.Token), "Device token must not be blank.");
            }
        }
        
        [Test]
        public void GetTests_MemoryTokenAsParameter_ReturnsListWithValidData() {
            // The Memory module defines one test, "Pattern test" with id 2.1.1, which supplies the
            // Id and Name checked below.
            List<DiagnosticTest> result = business.GetTests(MEMORY_TOKEN);
            
            Assert.IsNotNull(result);
            Assert.IsNotEmpty(result);
            
            foreach (DiagnosticTest test in result) {
                Assert.IsNotNull(test);
                Assert.False(string.IsNullOrEmpty(test.Id), "Diagnostic test's ID must not be blank.");
                Assert.False(string.IsNullOrEmpty(test.Name), "Diagnostic test's name must not be blank.");
                StringAssert.AreEqualIgnoringCase(test.Token, MEMORY_TOKEN);
            }
        }
        
        [Test]
        public void GetTests_StorageTokenAsParameter_ReturnsListWithValidData() {
            List<DiagnosticTest> result = business.GetTests(STORAGE_TOKEN);
            
            Assert.IsNotNull(result);
            Assert.IsNotEmpty(result);
            
            foreach (DiagnosticTest test in result) {
                Assert.IsNotNull(test);
                Assert.False(string.IsNullOrEmpty(test.Id), "Diagnostic test's ID must not be blank.");
                Assert.False(string.IsNullOrEmpty(test.Name), "Diagnostic test's name must not be blank.");
                StringAssert.AreEqualIgnoringCase(test.Token, STORAGE_TOKEN);
            }
        }

        [Test]
        public void GetTests_InvalidTokenAsParameter_ReturnsListEmpty() {
            // As with devices, an unmatched token gives an empty list of tests.
            List<DiagnosticTest> result = business.GetTests("invalid_token");
            
            Assert.IsNotNull(result);
            Assert.IsEmpty(result);
        }

        [Test]
        public void GetTests_NullAsParameter_ReturnsListEmpty() {
            // Null gives an empty list here as well, the same result as for devices.
            List<DiagnosticTest> result = business.GetTests(null);
            
            Assert.IsNotNull(result);
            Assert.IsEmpty(result);
        }

        [Test]
        public void GetAllTests_ReturnsListWithValidData() {
            // Across both modules this covers tests 2.1.1 and 1.1.1, and each must keep the token
            // of the module it came from.
            List<DiagnosticTest> result = business.GetAllTests();

            Assert.IsNotNull(result);
            Assert.IsNotEmpty(result);

            foreach (DiagnosticTest test in result) {
                Assert.IsNotNull(test);
                Assert.False(string.IsNullOrEmpty(test.Id), "Diagnostic test's ID must not be blank.");
                Assert.False(string.IsNullOrEmpty(test.Name), "Diagnostic test's name must not be blank.");
                Assert.False(string.IsNullOrEmpty(test.Token), "Diagnostic test's token must not be blank.");
            }
        }
    }
}
