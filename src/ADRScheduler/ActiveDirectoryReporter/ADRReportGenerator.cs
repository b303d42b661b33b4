/*
 * Runs one LDAP subtree search under a given entry and writes the results to a CSV file. The
 * report type picks the object filter, the argument fragments are ANDed onto it, and the chosen
 * attributes become the columns. Call GenerateReport before reading NoOfRecords. A row that fails
 * goes into the errors map instead of ending the report.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;

namespace ActiveDirectoryReporter
{
    public class ADRReportGenerator
    {
        private List<string> arguments;
        private DirectoryEntry directoryEntry;
        private ReportType reportType;
        private string path;
        private List<string> selectedColumns;
        /// <summary>
        /// Counts the data rows of the last report, header excluded.
        /// </summary>
        public int NoOfRecords;

        public ADRReportGenerator(List<string> arguments, DirectoryEntry domainEntry, DirectoryEntry directoryEntry,
            ReportType reportType, string path, List<string> selectedColumns)
        {
            this.arguments = arguments;
            this.directoryEntry = directoryEntry;
            this.reportType = reportType;
            this.path = path;
            this.selectedColumns = selectedColumns;
        }

        public void GenerateReport(out Dictionary<string, object> errors)
        {
            errors = new Dictionary<string, object>();
            var filter = "(objectCategory=computer)";
            if (reportType == ReportType.Users)
                filter = "(&(objectCategory=person)(objectClass=user))";
            else if (reportType == ReportType.Groups)
                filter = "(objectCategory=group)";
            var columns = selectedColumns;
            if (columns.Count == 0)
                columns = new List<string> { "cn", "sAMAccountName" };

            // Users with the argument (department=Sales) gives
            // (&(&(objectCategory=person)(objectClass=user))(department=Sales)); the fragments are
            // appended as given.
            var searcher = new DirectorySearcher(directoryEntry, "(&" + filter + string.Join("", arguments) + ")",
                columns.ToArray(), SearchScope.Subtree);
            var lines = new List<string> { string.Join(",", columns) };
            foreach (SearchResult result in searcher.FindAll())
            {
                try
                {
                    var fields = new List<string>();
                    foreach (var column in columns)
                    {
                        var values = new List<string>();
                        foreach (var value in result.Properties[column])
                            values.Add(value.ToString());
                        // Multiple values are joined with ';' and embedded quotes are doubled, so
                        // the values a"b and c give the field "a""b;c".
                        fields.Add("\"" + string.Join(";", values).Replace("\"", "\"\"") + "\"");
                    }
                    lines.Add(string.Join(",", fields));
                }
                catch (Exception e)
                {
                    // A failed row is dropped and its exception is stored under the entry's path;
                    // errors from FindAll or the file write are not caught here.
                    errors[result.Path] = e;
                }
            }
            File.WriteAllLines(path, lines);
            NoOfRecords = lines.Count - 1;
        }
    }
}
