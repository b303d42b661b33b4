/*
 * Runs one scheduled reporting job end to end, with state shared across calls held in instance
 * fields. ParseXMLScheduleFile loads the schedule settings and builds one Schedule per selected
 * report, and ParseXMLSMTPConfigFile loads the mail server settings. GenerateReports writes each
 * report beside the executing assembly and collects the file paths as attachments. StoreReports
 * copies them into a folder named with the current time, SendReports mails the files and SendPath
 * mails that folder's location. Every step appends failures to one shared status string, which
 * UpdateScheduleStatus turns into the saved result and summary, so it belongs last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using JiJi.Utilities;
using ActiveDirectoryReporter;

namespace ADRScheduler
{
    public class ADRScheduler
    {
        /// <summary>
        /// Per-report settings built from one selected item; the domain and scope entries are both
        /// bound to directories at parse time.
        /// </summary>
        private struct Schedule
        {
            public List<String> arguments;
            public String scopeDN;
            public DirectoryEntry domainEntry;
            public DirectoryEntry directoryEntry;
            public ReportType userReportType;
            public string reportName;
            public List<string> selectedColumns;
        }

        /// <summary>
        /// Stays empty unless StoreReports creates the dated folder, and SendPath only sends when
        /// this folder exists.
        /// </summary>
        private string scheduledReportsPath = string.Empty;
        private string smtp_userName;
        private string smtp_password;
        private String smtp_server;
        private int smtp_port;
        private int timeout_seconds;
        private String smtp_receipents;
        /// <summary>
        /// Error text gathered across every step; null or empty means that no step has failed.
        /// </summary>
        private String status;
        private bool smtp_useSSL;
        List<string> mailAddresses = new List<string>();
        List<string> mailPathAddresses = new List<string>();
        private bool high_priority;
        /// <summary>
        /// Boxed Schedule values filled by ParseXMLScheduleFile and read back by GenerateReports.
        /// </summary>
        ArrayList scheduleList = new ArrayList();
        /// <summary>
        /// Paths of reports that generated without throwing; StoreReports copies them and
        /// SendReports attaches them.
        /// </summary>
        ArrayList attachments = new ArrayList();
        SummaryDetails summaryDetails = new SummaryDetails();
        /// <summary>
        /// Set by ParseXMLScheduleFile, so that method must run before the others that read it.
        /// </summary>
        private SchedulerSettings schedulerInfo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ParseXMLScheduleFile(string filePath)
        {
            Tracer.LogEntrace(filePath);
            var scheduleName = SchedulerSettings.GetScheduleNameFromScheduleFile(filePath);
            summaryDetails.ScheduleName = scheduleName;
            //load schedule file
            schedulerInfo = SchedulerSettings.LoadSchedulerSettings(scheduleName);
            //create summary object
            summaryDetails.Scope = schedulerInfo.DomainName;
            summaryDetails.Description = schedulerInfo.Description;
            summaryDetails.FileType = schedulerInfo.ReportFileType;
            // Split keeps empty pieces, so "a@x;b@y" gives two addresses, while a trailing ';'
            // adds an empty entry that is still sent to.
            mailAddresses = schedulerInfo.NotificationAddress.Split(';').ToList();
            mailPathAddresses = schedulerInfo.NotificationPath.Split(';').ToList();
            //parse condition, reportname and field into list
            foreach (var item in schedulerInfo.SelectedItems)
            {
                var schedule = new Schedule();
                schedule.arguments = item.arguments;
                schedule.reportName = item.reportName;
                schedule.scopeDN = schedulerInfo.DomainName;
                // The stored type name must match a ReportType member exactly, or Enum.Parse
                // throws; nothing here catches it, so parsing stops at that item.
                schedule.userReportType = (ReportType)Enum.Parse(typeof(ReportType), item.reportType);
                schedule.directoryEntry = new DirectoryEntry(ActiveDirectoryUtility.GetLDAPPathFromDN(schedule.scopeDN));
                // The domain entry is derived from the scope entry's own LDAP path, so both point
                // into the same domain.
                schedule.domainEntry = new DirectoryEntry(ActiveDirectoryUtility.GetLDAPPathFromDN(ActiveDirectoryUtility.GetDomainDNFromThisDN(schedule.directoryEntry.Path)));

                var columns = new List<string>();
                // No stored columns leaves an empty list rather than null for the generator.
                if (!string.IsNullOrEmpty(item.selectedColumns))
                {
                    columns = item.selectedColumns.Split(';').ToList();
                }
                schedule.selectedColumns = columns;

                scheduleList.Add(schedule);
                Tracer.Log("Report named {0} has to be generated", schedule.reportName);
            }
            Tracer.LogExit("Time needed to parse schedule file");
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateReports()
        {
            Tracer.LogEntrace();

            // Declared outside the loop so the catch block can name the report file being built.
            var path = string.Empty;
            //generating reports
            foreach (Schedule schedule in scheduleList)
            {
                try
                {
                    Dictionary<string, object> errors;
                    //generate report based on condition
                    path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), schedule.reportName + schedulerInfo.ReportFileType);
                    // Any file from an earlier run with the same name is removed before the new
                    // one is written.
                    if (File.Exists(path))
                        File.Delete(path);
                    Tracer.Log("Generating report in {0} path", path);
                    var reportGenerator = new ADRReportGenerator(schedule.arguments, schedule.domainEntry,
                                schedule.directoryEntry
                                , schedule.userReportType, path, schedule.selectedColumns);
                    reportGenerator.GenerateReport(out errors);
                    // The record count is stored even when the generator reported errors, and such
                    // a report is still attached.
                    summaryDetails.GeneratedReportsWithNoofRecords[schedule.reportName] = reportGenerator.NoOfRecords;
                    // Each error value is cast to Exception, so the generator must store only
                    // exceptions in this dictionary.
                    if (errors.Count > 0)
                    {
                        status += "Have encountered with errors; Errors are as below \n";
                        foreach (var error in errors)
                        {
                            var exception = (Exception)error.Value;
                            status += error.Key + " caused with error message as " + exception.Message + "\n";
                        }
                    }

                    //saving attachments
                    attachments.Add(path);
                }
                catch (Exception e)
                {
                    // A report that throws never reaches attachments, so it is neither stored nor
                    // mailed.
                    status += "Error in creating or saving the report named " + Path.GetFileNameWithoutExtension(path) + ", Error message is" + e.Message;
                }
            }
            Tracer.LogExit(" Time needed for generating reports");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ParseXMLSMTPConfigFile()
        {
            Tracer.LogEntrace();
            var mailData = MailServerData.Load();
            this.smtp_userName = mailData.UserName;
            this.smtp_password = mailData.Password;
            // Port and timeout are converted to integers for the mail client.
            this.smtp_port = Convert.ToInt32(mailData.SMTPPort);
            this.timeout_seconds = Convert.ToInt32(mailData.TimeOut);
            this.smtp_server = mailData.SMTPServer;
            this.smtp_useSSL = mailData.UseSSL;
            high_priority = mailData.isHighPriority;
            Tracer.LogExit("Time needed for getting smtp settings ");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        //attach reports and send mail
        public void SendReports(string scheduleName)
        {
            Tracer.LogEntrace(scheduleName);
            // With sending turned off, no recipient gets an entry in the summary.
            if (schedulerInfo.IsSendEmail)
            {
                try
                {
                    var subject = "Scheduled Generated Reports - " + scheduleName;
                    var body = "Hi,<br/>" +
                        "<br/>Here is the Scheduled Generated Reports - " +
                        scheduleName + "<br/>Thanks,<br/>Placid Adapter Team";
                    body += "</table>" +
                                "</td></tr>" +
                                "</table>" +
                                "</body>" +
                                "</html>";
                    var email = new SMTPMailClient(smtp_userName, smtp_password, smtp_server,
                                        smtp_port, subject, body, smtp_useSSL, false, timeout_seconds, high_priority);

                    // One client carries every attachment and is reused for each recipient.
                    foreach (string att in attachments)
                        email.AddAttachment(att);
                    // A failure for one recipient is caught so the rest are still tried.
                    foreach (string toAddress in mailAddresses)
                    {
                        try
                        {
                            email.SendMail(toAddress);
                        }
                        catch (Exception exception)
                        {
                            Tracer.Log("Method Failed - SendReports - with exception as : {0}", exception.ToString());
                            status += exception.Message;
                        }
                        // Because status is shared, once any earlier step or recipient has failed,
                        // this recipient is recorded with the whole gathered text instead of
                        // "Success".
                        if (!string.IsNullOrEmpty(status))
                            summaryDetails.MailIDWithSendStatus[toAddress] = status;
                        else
                            summaryDetails.MailIDWithSendStatus[toAddress] = "Success";
                    }
                }
                catch (Exception e)
                {
                    Tracer.Log("Method Failed - SendReports - with exception as : {0}", e.ToString());
                    status += e.Message;
                }
            }
            Tracer.LogExit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StoreReports()
        {
            Tracer.LogEntrace();

            try
            {
                // The summary file path is recorded whenever storing is on, even when no storage
                // path is set.
                if (schedulerInfo.IsStoreReport)
                {
                    if (!string.IsNullOrEmpty(schedulerInfo.StoragePath))
                    {
                        if (!Directory.Exists(schedulerInfo.StoragePath))
                            Directory.CreateDirectory(schedulerInfo.StoragePath);
                        // Day and month have no leading zeros and the time is H.mm.ss, so 9:05:07
                        // becomes "9.05.07", giving one folder per second.
                        string today = String.Format("{0:d.M.yyyy(H.mm.ss)}", DateTime.Now);
                        scheduledReportsPath = Path.Combine(schedulerInfo.StoragePath, today);
                        if (!Directory.Exists(scheduledReportsPath))
                            Directory.CreateDirectory(scheduledReportsPath);
                        // File names are joined to this folder with plain concatenation below, so
                        // it must end in a separator.
                        if (scheduledReportsPath.LastIndexOf(Path.DirectorySeparatorChar) != scheduledReportsPath.Length - 1)
                            scheduledReportsPath = scheduledReportsPath + Path.DirectorySeparatorChar;

                        foreach (string path in attachments)
                        {
                            // File.Copy without overwrite throws when the target exists, so a file
                            // of the same name is deleted first.
                            if (File.Exists(scheduledReportsPath + Path.GetFileName(path)))
                            {
                                File.Delete(scheduledReportsPath + Path.GetFileName(path));
                                File.Copy(path, scheduledReportsPath + Path.GetFileName(path));
                            }
                            else
                                File.Copy(path, scheduledReportsPath + Path.GetFileName(path));
                        }
                    }
                    // The summary records the storage root, not the dated subfolder.
                    summaryDetails.FilePath = schedulerInfo.StoragePath;
                }
            }
            catch (Exception e)
            {
                Tracer.Log("Method Failed - SendReports - with exception as : {0}", e.ToString());
                status += e.Message;
            }
            Tracer.LogExit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendPath(string scheduleName)
        {
            Tracer.LogEntrace(scheduleName);

            if (schedulerInfo.IsSendPath)
            {
                try
                {
                    // If StoreReports did not run or skipped storing, the path is empty,
                    // Directory.Exists returns false and no path mail is sent.
                    if (Directory.Exists(scheduledReportsPath))
                    {

                        var subject = "Scheduled Generated Reports :: " + scheduleName;
                        var body = "Hi,<br/>" +
                            "<br/>Here is the Scheduled Generated Reports - " +
                            scheduleName + "<br/>has been saved under " + scheduledReportsPath + " <br/>Thanks,<br/>Placid Adapter Team";
                        body += "</table>" +
                                    "</td></tr>" +
                                    "</table>" +
                                    "</body>" +
                                    "</html>";
                        var email = new SMTPMailClient(smtp_userName, smtp_password, smtp_server,
                                            smtp_port, subject, body, smtp_useSSL, false, timeout_seconds, high_priority);

                        // Path notices go to their own address list, each sent separately so one
                        // failure does not stop the rest.
                        foreach (string toPathAddress in mailPathAddresses)
                        {
                            try
                            {
                                email.SendMail(toPathAddress);
                            }
                            catch (Exception exception)
                            {
                                Tracer.Log("Method Failed - SendReports - with exception as : {0}", exception.ToString());
                                status += exception.Message;
                            }
                            // As in SendReports, the shared status text is stored for this address
                            // once any failure has been recorded.
                            if (!string.IsNullOrEmpty(status))
                                summaryDetails.NotificationMailIDWithSentStatus[toPathAddress] = status;
                            else
                                summaryDetails.NotificationMailIDWithSentStatus[toPathAddress] = "Success";
                        }
                    }
                }
                catch (Exception e)
                {
                    Tracer.Log("Method Failed - SendReports - with exception as : {0}", e.ToString());
                    status += e.Message;
                }
            }

            Tracer.LogExit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateScheduleStatus(string scheduleName)
        {
            Tracer.LogEntrace(scheduleName, status);
            // An empty status gives "Success"; any gathered text is saved after a "LastRun: Failed
            // with " prefix.
            if (string.IsNullOrEmpty(status))
                schedulerInfo.Status = "Success";
            else
                schedulerInfo.Status = "LastRun: Failed with " + status;

            //create summary and store it to scheduler file
            var summary = new SummaryCreater(summaryDetails);
            // The previous summary is handed to the creator so the new one can build on it.
            summary.StoredSummary = schedulerInfo.SummaryData;
            // The new summary replaces the stored one, and the settings are then saved under the
            // schedule name.
            schedulerInfo.SummaryData = summary.GetSummaryForSchedule();
            schedulerInfo.SaveScheduledSettings(scheduleName);
            Tracer.LogExit(scheduleName);
        }
    }
}
