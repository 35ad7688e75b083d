/*
 * Tests PasswordBusiness.GetInformation against a passwd file that gives the current account a
 * password. Setup writes the file, runs the query once, and keeps the result in a field that the
 * two tests inspect. TearDown disposes the Machine.
 */
using System;
using System.Collections.Generic;
using Business;
using Entity;
using NUnit.Framework;

namespace BusinessTests {
    [TestFixture]
    public class PasswordTests {
        private PasswordBusiness business;
        private List<PasswordInfo> result;
        private Machine machine;

        [SetUp]
        public void Setup() {
            // The current account has a password.
            machine = new Machine().Write("passwd", Environment.UserName + ":secret\n");
            business = new PasswordBusiness();
            // The query runs once per test in Setup, so each test checks a fresh result without
            // calling the business object itself.
            result = business.GetInformation();
        }

        [TearDown]
        public void TearDown() { machine.Dispose(); }

        [Test]
        public void GetPasswordInfo_ReturnsListNotEmpty() {
            Assert.IsNotNull(result);
            Assert.IsNotEmpty(result);
            CollectionAssert.AllItemsAreNotNull(result);
        }

        [Test]
        public void GetPasswordInfo_ReturnsListWithValidData() {
            foreach (PasswordInfo info in result) {
                // All four fields are strings, and each must be non-empty for every returned
                // entry.
                Assert.IsNotEmpty(info.FullName);
                Assert.IsNotEmpty(info.PasswordRequired);
                Assert.IsNotEmpty(info.ActiveResumeLogon);
                Assert.IsNotEmpty(info.ActiveResumeScreen);
            }
        }
    }
}
