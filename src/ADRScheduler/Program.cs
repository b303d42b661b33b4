/*
 * Runs one schedule given as the first argument: the name comes from the file name, and the
 * scheduler steps run in a fixed order from report generation to the status update.
 */
using ActiveDirectoryReporter;

namespace ADRScheduler
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var scheduleName = SchedulerSettings.GetScheduleNameFromScheduleFile(args[0]);
            var scheduler = new ADRScheduler();
            scheduler.ParseXMLScheduleFile(args[0]);
            scheduler.GenerateReports();
            scheduler.ParseXMLSMTPConfigFile();
            scheduler.SendReports(scheduleName);
            scheduler.StoreReports();
            scheduler.SendPath(scheduleName);
            scheduler.UpdateScheduleStatus(scheduleName);
        }
    }
}
