using System;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;

namespace USB_INSTALL_DRIVERS.Tests
{
    [TestFixture]
    public class mainFormTests
    {
        private const string _msg_sucess = "The drivers has been sucessfuly installed.";
        private const string _msg_error = "A error occurred. The drivers has not been installed.";
        private string _oldDirectory;
        private string _workDirectory;
        private mainForm form;

        [SetUp]
        public void SetUp()
        {
            _oldDirectory = Directory.GetCurrentDirectory();
            // A random folder name keeps each run apart from earlier or parallel ones.
            _workDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            foreach (string dir in new[] { "current-drivers", "new_drivers" })
            {
                Directory.CreateDirectory(Path.Combine(_workDirectory, dir));
                foreach (string installer in new[] { "dpinst_32bits.exe", "dpinst_64bits.exe" })
                {
                    // Copies dpinst.exe from the test output folder. File.Copy does not overwrite,
                    // which is fine because the folder is new.
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpinst.exe"), Path.Combine(_workDirectory, dir, installer));
                }
            }
            Directory.SetCurrentDirectory(_workDirectory);
            form = new mainForm();
            form.Show();
        }

        [TearDown]
        public void TearDown()
        {
            form.Dispose();
            // Restores the old directory first, so the work folder is no longer current when it is
            // deleted.
            Directory.SetCurrentDirectory(_oldDirectory);
            Directory.Delete(_workDirectory, true);
        }

        private Control control(string name)
        {
            // Searches only the form's top-level controls. A name that is not found yields null.
            return form.Controls[name];
        }

        private void addPackages(string dir, params string[] packages)
        {
            foreach (string package in packages)
            {
                File.WriteAllText(Path.Combine(dir, package), "[Version]");
            }
        }

        private void install(string button, string expected)
        {
            ((Button)control(button)).PerformClick();
            DateTime limit = DateTime.Now.AddSeconds(30);
            // Pumps messages for up to 30 seconds, until the message matches and btnInstallNew is
            // enabled again. The assertion below reports a timeout as a wrong message.
            while (!(control("lblMsg").Text == expected && control("btnInstallNew").Enabled) && DateTime.Now < limit)
            {
                Application.DoEvents();
            }
            Assert.AreEqual(expected, control("lblMsg").Text);
        }

        private void assertInstalled(params string[] packages)
        {
            Assert.AreEqual("OK", control("btnInstallNew").Text);
            Assert.IsFalse(control("btnCancel").Visible);
            Assert.IsFalse(control("btnInstallCurrent").Visible);
            // GetFiles returns full paths, so they are reduced to file names. The comparison
            // ignores order.
            CollectionAssert.AreEquivalent(packages, Array.ConvertAll(Directory.GetFiles("DriverStore"), Path.GetFileName));
            ((Button)control("btnInstallNew")).PerformClick();
            Assert.IsTrue(form.IsDisposed);
        }

        [Test]
        public void StartShowsTheChoice()
        {
            Assert.AreEqual("USB Drivers Installation", form.Text);
            StringAssert.StartsWith("This program will install the required drivers", control("lblMsg").Text);
            StringAssert.Contains("Click in \"Install Current Drivers\" BEFORE the firmware update.", control("lblMsg").Text);
            StringAssert.Contains("Click in \"Install New Drivers\" AFTER the firmware update.", control("lblMsg").Text);
            Assert.AreEqual("Cancel", control("btnCancel").Text);
            Assert.AreEqual("Install Current Drivers", control("btnInstallCurrent").Text);
            Assert.AreEqual("Install New Drivers", control("btnInstallNew").Text);
        }

        [Test]
        public void CancelClosesTheForm()
        {
            ((Button)control("btnCancel")).PerformClick();
            Assert.IsTrue(form.IsDisposed);
        }

        [Test]
        public void InstallCurrentDriversInstallsTheCurrentPackages()
        {
            addPackages("current-drivers", "a.inf", "b.inf");
            install("btnInstallCurrent", _msg_sucess);
            assertInstalled("a.inf", "b.inf");
        }

        [Test]
        public void InstallNewDriversInstallsOnlyTheNewPackages()
        {
            // old.inf proves that the current-drivers folder is not used.
            addPackages("current-drivers", "old.inf");
            addPackages("new_drivers", "c.inf", "d.inf");
            install("btnInstallNew", _msg_sucess);
            assertInstalled("c.inf", "d.inf");
        }

        [Test]
        public void NoPackageShowsTheErrorAndLetsTheUserTryAgain()
        {
            addPackages("new_drivers", "c.inf");
            install("btnInstallCurrent", _msg_error);
            foreach (string name in new[] { "btnCancel", "btnInstallCurrent", "btnInstallNew" })
            {
                Assert.IsTrue(control(name).Visible && control(name).Enabled, name);
            }
            Assert.AreEqual("Install New Drivers", control("btnInstallNew").Text);
            Assert.IsFalse(form.IsDisposed);
            install("btnInstallNew", _msg_sucess);
        }

        [Test]
        public void MissingInstallerShowsTheErrorAndLetsTheUserTryAgain()
        {
            // Removing the folder also removes its installers, so the start itself fails.
            Directory.Delete("current-drivers", true);
            addPackages("new_drivers", "c.inf");
            install("btnInstallCurrent", _msg_error);
            install("btnInstallNew", _msg_sucess);
        }
    }
}
