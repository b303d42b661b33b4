/*
 * Holds one report entry of a schedule; the tests set its first argument to an LDAP condition.
 */
using System.Collections.Generic;

namespace ActiveDirectoryReporter
{
    public class SelectedItem
    {
        public List<string> arguments = new List<string>();
        public string reportName;
        public string reportType;
        public string selectedColumns;
    }
}
