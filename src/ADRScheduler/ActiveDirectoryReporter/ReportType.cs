/*
 * Kinds of directory object a report can list, each with its own search filter.
 */
namespace ActiveDirectoryReporter
{
    public enum ReportType
    {
        Users,
        Groups,
        Computers
    }
}
