/*
 * Drives PerformanceMonitor's Alerts through one data collector set's life, from creation and
 * start through status report to stop. Before each test, STUBS_DATA points at a fresh temporary
 * folder, so every test starts with no sets and no log, and the folder is deleted afterwards. Each
 * Alerts call returns a list of string dictionaries, whose keys the test checks.
 */
using System;
using System.Diagnostics;
using System.IO;
using NUnit.Framework;
using PerformanceMonitor;

namespace BusinessTests
{
    [TestFixture]
    public class PerformanceMonitorTests
    {
        private string folder;

        /// <summary>
        /// Starts from an empty STUBS_DATA: no collector sets and no PLA log.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            // A "N"-format Guid (32 hex digits, no dashes) makes the folder unique, so tests never
            // share sets.
            folder = Path.Combine(Path.GetTempPath(), "stubs-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("STUBS_DATA", folder);
        }

        [TearDown]
        public void TearDown()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Test]
        public void AddRunStopAlert_StartsReportsAndStopsTheSet()
        {
            var alerts = new Alerts();
            var created = alerts.AddAlert("LORRILIA Test", Alerts.AlertMaxMemory90, 15, true)[0];
            Assert.AreEqual("true", created["Create"]);
            Assert.AreEqual("true", created["Run"]);
            // RunAlert read the process id back from the set's start event.
            Assert.AreEqual(Process.GetCurrentProcess().Id.ToString(), alerts.ProcessId);

            var running = alerts.RunAlert("LORRILIA Test")[0];
            Assert.AreEqual("plaRunning", running["Current Status"]);
            Assert.IsFalse(running.ContainsKey("New Status"));

            Assert.AreEqual("true", alerts.StopAlert("LORRILIA Test")[0]["Stop"]);
            // Stopping a set that is already stopped returns an empty list rather than a row.
            Assert.IsEmpty(alerts.StopAlert("LORRILIA Test"));
            Assert.IsTrue(alerts.RunAlert("Missing Set")[0].ContainsKey("ERRO"));
        }
    }
}
