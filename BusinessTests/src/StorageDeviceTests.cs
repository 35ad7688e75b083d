/*
 * Tests the free-space alerts of the storage device business by feeding it a mocked data source. A
 * helper builds one hard disk with three equal-size logical disks whose free space is the top, the
 * bottom and a random value of a chosen range. It then runs GetInformation and checks that the
 * device and its three disks come back. Each alert test picks a range that puts every disk's usage
 * into one band (below 80%, 80–90% or above 90%) and checks the alert, or its absence, on all
 * three disks.
 */
using Business;
using Business.DataAccess;
using Business.DataAccess.Interfaces;
using Entity;
using Moq;
using NUnit.Framework;
using System;
using System.Collections.Generic;

namespace BusinessTests
{
    [TestFixture]
    public class StorageDeviceTests
    {
        private StorageDeviceBusiness business;

        [SetUp]
        protected void Setup()
        {
        }

        [Test]
        public void GetStorageDevicesInformation_ReturnsListNotNullOrEmpty()
        {
        }

        [Test]
        public void GetStorageDevicesInformation_ReturnsAtLeastOneLogicalDisk()
        {
        }

        [Test]
        public void GetStorageDevicesInformation_ReturnsConsistentData()
        {
        }

        [Test]
        public void GetStorageDevicesInformation_LogicalDiskLessThan80PercentUsage_ReturnsNoAlert()
        {
            // Size 100 with free space from 21 to 99 gives usage of 1% to 79%, so no disk may
            // carry an alert.
            foreach (LogicalDiskInfo logicalDisk in TestStorageDeviceFreeSpaceAlert(100, 21, 99)[0].LogicalDisks)
            {
                Assert.IsNull(logicalDisk.Alert);
            }
        }

        [Test]
        public void GetStorageDevicesInformation_LogicalDiskBetween80And90PercentUsage_ReturnsNonCriticalAlert()
        {
            // Free space of 11 to 19 out of 100 gives usage of 81% to 89%.
            foreach (LogicalDiskInfo logicalDisk in TestStorageDeviceFreeSpaceAlert(100, 11, 19)[0].LogicalDisks)
            {
                AssertHardDiskAlertInfo(logicalDisk.Alert);
                Assert.AreEqual("NonCritical", logicalDisk.Alert.Type);
            }
        }

        [Test]
        public void GetStorageDevicesInformation_LogicalDiskWithMoreThan90PercentUsage_ReturnsCriticalAlert()
        {
            // Free space of 1 to 9 out of 100 gives usage of 91% to 99%.
            foreach (LogicalDiskInfo logicalDisk in TestStorageDeviceFreeSpaceAlert(100, 1, 9)[0].LogicalDisks)
            {
                AssertHardDiskAlertInfo(logicalDisk.Alert);
                Assert.AreEqual("Critical", logicalDisk.Alert.Type);
            }
        }

        private List<StorageDeviceInfo> TestStorageDeviceFreeSpaceAlert(int logicalDiskSize, int minFreeSpace, int maxFreeSpace)
        {
            // Arrange
            StorageDeviceInfo hardDisk = new StorageDeviceInfo()
            {
                Size = (logicalDiskSize * 3).ToString(),
                Caption = "TestDrive",
                MediaType = "Fixed hard disk media"
            };

            LogicalDiskInfo logicalDisk1 = new LogicalDiskInfo()
            {
                Size = logicalDiskSize.ToString(),
                FreeSpace = maxFreeSpace.ToString(),
                Caption = "TestLogicalDrive1",
                FileSystem = "NTFS",
                VolumeName = "TestLogicalDrive1"
            };

            LogicalDiskInfo logicalDisk2 = new LogicalDiskInfo()
            {
                Size = logicalDiskSize.ToString(),
                FreeSpace = minFreeSpace.ToString(),
                Caption = "TestLogicalDrive2",
                FileSystem = "NTFS",
                VolumeName = "TestLogicalDrive2"
            };
            LogicalDiskInfo logicalDisk3 = new LogicalDiskInfo()
            {
                Size = logicalDiskSize.ToString(),
                FreeSpace = new Random().Next(minFreeSpace, maxFreeSpace).ToString(),
                Caption = "TestLogicalDrive3",
                FileSystem = "NTFS",
                VolumeName = "TestLogicalDrive3"
            };

            List<StorageDeviceInfo> storageDeviceList = new List<StorageDeviceInfo>();
            storageDeviceList.Add(hardDisk);

            List<LogicalDiskInfo> logicalDiskList = new List<LogicalDiskInfo>();
            logicalDiskList.Add(logicalDisk1);
            logicalDiskList.Add(logicalDisk2);
            logicalDiskList.Add(logicalDisk3);

            Mock<IStorageDeviceData> mockStorageDevice = new Mock<IStorageDeviceData>();
            mockStorageDevice.Setup(d => d.GetStorageDevice()).Returns(storageDeviceList);
            // Moq matches the argument with Equals, so the business has to ask for the logical
            // disks of the very device returned by GetStorageDevice.
            mockStorageDevice.Setup(d => d.GetLogicalDisk(hardDisk)).Returns(logicalDiskList);
            
            StorageDeviceBusiness storageDeviceBusiness = new StorageDeviceBusiness(mockStorageDevice.Object);

            // Act
            List<StorageDeviceInfo> storageDevices = storageDeviceBusiness.GetInformation();

            // Assert
            Assert.IsNotNull(storageDevices);
            Assert.IsNotEmpty(storageDevices);
            Assert.IsNotNull(storageDevices[0].LogicalDisks);
            Assert.IsNotEmpty(storageDevices[0].LogicalDisks);
            // Exactly three disks must come back, so none of those set up may be dropped.
            Assert.IsTrue(storageDevices[0].LogicalDisks.Count == 3);

            return storageDevices;
        }

        /// <summary>
        /// The alert must be non-null, because a null one throws on the first check and fails the
        /// test.
        /// </summary>
        private void AssertHardDiskAlertInfo(Alert alert)
        {
            Assert.IsTrue(alert.Category == "HDFreeSpace");
            Assert.IsTrue(alert.Module == "hardDriveScreen");
            Assert.IsTrue(alert.Menu == "system");
            Assert.IsTrue(alert.ImgToken == "hardDriveAlert");
            Assert.IsTrue(!alert.Ignored);
            Assert.IsTrue(alert.Visible);
        }

        [TearDown]
        protected void TearDown()
        {
        }
    }
}
