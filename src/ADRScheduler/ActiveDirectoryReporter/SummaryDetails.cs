/*
 * Collects what a run produced for SummaryCreater: schedule facts as text, record counts keyed by
 * report name, and send status text keyed by address for reports and for storage-path notices.
 */
using System.Collections.Generic;

namespace ActiveDirectoryReporter
{
    public class SummaryDetails
    {
        public string ScheduleName;
        public string Scope;
        public string Description;
        public string FileType;
        public string FilePath;
        public Dictionary<string, int> GeneratedReportsWithNoofRecords = new Dictionary<string, int>();
        public Dictionary<string, string> MailIDWithSendStatus = new Dictionary<string, string>();
        public Dictionary<string, string> NotificationMailIDWithSentStatus = new Dictionary<string, string>();
    }
}
