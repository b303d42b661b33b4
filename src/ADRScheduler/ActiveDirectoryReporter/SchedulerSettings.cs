/*
 * Keeps one schedule as an XML file named after the schedule, in a Schedules folder beside the
 * running assembly. The file is loaded and saved whole with XmlSerializer over the public fields.
 * The tests read Status and SummaryData back after a run to see its outcome.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace ActiveDirectoryReporter
{
    public class SchedulerSettings
    {
        public string DomainName;
        public string Description;
        public string ReportFileType;
        public string NotificationAddress;
        public string NotificationPath;
        public List<SelectedItem> SelectedItems = new List<SelectedItem>();
        public bool IsSendEmail;
        public bool IsStoreReport;
        public bool IsSendPath;
        public string StoragePath;
        public string Status;
        public string SummaryData;

        private static string GetScheduleFilePath(string scheduleName)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Schedules", scheduleName + ".xml");
        }

        /// <summary>
        /// Drops the folder and the extension, so .../Schedules/Weekly.xml gives Weekly, which is
        /// the name the other methods take.
        /// </summary>
        public static string GetScheduleNameFromScheduleFile(string filePath)
        {
            return Path.GetFileNameWithoutExtension(filePath);
        }

        public static SchedulerSettings LoadSchedulerSettings(string scheduleName)
        {
            using (var stream = File.OpenRead(GetScheduleFilePath(scheduleName)))
                return (SchedulerSettings)new XmlSerializer(typeof(SchedulerSettings)).Deserialize(stream);
        }

        public void SaveScheduledSettings(string scheduleName)
        {
            // File.Create replaces an existing schedule file instead of appending to it.
            using (var stream = File.Create(GetScheduleFilePath(scheduleName)))
                new XmlSerializer(typeof(SchedulerSettings)).Serialize(stream, this);
        }
    }
}
