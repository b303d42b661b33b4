/*
 * Builds the plain-text run summary from a SummaryDetails: fixed header lines, then one line per
 * report and one per mailed address, then StoredSummary after a blank line.
 */
using System;

namespace ActiveDirectoryReporter
{
    public class SummaryCreater
    {
        private SummaryDetails summaryDetails;
        public string StoredSummary;

        public SummaryCreater(SummaryDetails summaryDetails)
        {
            this.summaryDetails = summaryDetails;
        }

        public string GetSummaryForSchedule()
        {
            // The timestamp is DateTime.Now in local time, formatted by the current culture.
            var summary = "Run on " + DateTime.Now + "\n" +
                "Schedule: " + summaryDetails.ScheduleName + "\n" +
                "Scope: " + summaryDetails.Scope + "\n" +
                "Description: " + summaryDetails.Description + "\n" +
                "File type: " + summaryDetails.FileType + "\n" +
                "Stored in: " + summaryDetails.FilePath + "\n";
            foreach (var report in summaryDetails.GeneratedReportsWithNoofRecords)
                summary += "Report " + report.Key + ": " + report.Value + " records\n";
            foreach (var mail in summaryDetails.MailIDWithSendStatus)
                summary += "Reports mailed to " + mail.Key + ": " + mail.Value + "\n";
            foreach (var mail in summaryDetails.NotificationMailIDWithSentStatus)
                summary += "Storage path mailed to " + mail.Key + ": " + mail.Value + "\n";
            // Gives lines such as "Report SalesUsers: 2 records"; a null StoredSummary adds
            // nothing, since string concatenation treats null as empty.
            return summary + "\n" + StoredSummary;
        }
    }
}
