/*
 * Checks a full run end to end. Each test copies the sample schedule under a fresh name and points
 * its addresses and storage at that name. It then runs Program.Main and inspects the CSV, the mail
 * drop folder and the reloaded schedule.
 */
using System;
using System.IO;
using System.Linq;
using ActiveDirectoryReporter;
using Xunit;

namespace ADRScheduler.Tests
{
    // Runs the program on stubs/Sample.xml against the stand-ins that stubs/start starts.
    public class ADRSchedulerTests
    {
        private static string programPath = Path.GetDirectoryName(typeof(SchedulerSettings).Assembly.Location);
        /// <summary>
        /// Every run writes this same file, so each test reads it right after its own run.
        /// </summary>
        private static string usersReport = Path.Combine(programPath, "SalesUsers.csv");
        /// <summary>
        /// A GUID without hyphens keeps each test's schedule file, mail addresses and storage
        /// folder apart.
        /// </summary>
        private string name = Guid.NewGuid().ToString("N");

        private SchedulerSettings Run(string condition)
        {
            var schedulePath = Path.Combine(programPath, "Schedules", name + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(schedulePath));
            File.Copy(Path.Combine(programPath, "Sample.xml"), schedulePath);
            var settings = SchedulerSettings.LoadSchedulerSettings(name);
            // Two recipients separated by ';' let MailsReportsToEachAddress check both of them.
            settings.NotificationAddress = "a" + name + "@localhost;b" + name + "@localhost";
            settings.NotificationPath = "p" + name + "@localhost";
            settings.StoragePath = Path.Combine(programPath, "Stored", name);
            settings.SelectedItems[0].arguments[0] = condition;
            settings.SaveScheduledSettings(name);
            Program.Main(new[] { schedulePath });
            return SchedulerSettings.LoadSchedulerSettings(name);
        }

        private string MailTo(string address)
        {
            // Single throws unless exactly one mail file in the drop folder names the address
            // after "To: ", and the per-test name makes that address unique.
            return Directory.GetFiles("/tmp/adr-mail/new").Select(File.ReadAllText).Single(mail => mail.Contains("To: " + address));
        }

        [Fact]
        public void GeneratesReportOfEntriesUnderScopeMeetingCondition()
        {
            Run("(department=Sales)");
            Assert.Equal(new[] { "cn,sAMAccountName,mail,userAccountControl", "\"Ann Lee\",\"alee\",\"alee@localhost\",\"512\"",
                "\"Bob Ray\",\"bray\",\"bray@localhost\",\"514\"" }, File.ReadAllLines(usersReport));
        }

        [Fact]
        public void MailsReportsToEachAddress()
        {
            Run("(department=Sales)");
            var report = Convert.ToBase64String(File.ReadAllBytes(usersReport));
            foreach (var address in new[] { "a" + name, "b" + name })
                Assert.Contains(report, MailTo(address).Replace("\r", "").Replace("\n", ""));
        }

        [Fact]
        public void StoresReportsInsideDatedFolder()
        {
            // Single expects exactly one subfolder, created by this run, under its own
            // StoragePath.
            var folder = Directory.GetDirectories(Run("(department=Sales)").StoragePath).Single();
            Assert.Equal(File.ReadAllText(usersReport), File.ReadAllText(Path.Combine(folder, "SalesUsers.csv")));
        }

        [Fact]
        public void MailsStorageFolder()
        {
            var folder = Directory.GetDirectories(Run("(department=Sales)").StoragePath).Single();
            Assert.Contains("saved under " + folder + Path.DirectorySeparatorChar, MailTo("p" + name));
        }

        [Fact]
        public void RecordsSuccessAndSummary()
        {
            var settings = Run("(department=Sales)");
            Assert.Equal("Success", settings.Status);
            Assert.Contains("Report SalesUsers: 2 records", settings.SummaryData);
        }

        [Fact]
        public void BadConditionFailsStatus()
        {
            // The unclosed parenthesis makes the filter invalid, and the run records this in
            // Status instead of throwing.
            Assert.StartsWith("LastRun: Failed with Error in creating or saving the report named SalesUsers", Run("(department=Sales").Status);
        }

        [Fact]
        public void UnreachableMailServerFailsStatus()
        {
            var config = Path.Combine(programPath, "SMTPConfig.xml");
            var original = File.ReadAllText(config);
            // Rewrites every element whose whole value is 25 to 1 in the shared config; finally
            // restores it so later tests see the original even when the assertion fails.
            File.WriteAllText(config, original.Replace(">25<", ">1<"));
            try
            {
                Assert.StartsWith("LastRun: Failed with Message could not be sent", Run("(department=Sales)").Status);
            }
            finally
            {
                File.WriteAllText(config, original);
            }
        }
    }
}
