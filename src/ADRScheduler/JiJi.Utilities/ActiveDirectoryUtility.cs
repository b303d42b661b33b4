/*
 * Derives domain information from distinguished names by picking out their DC components.
 */
using System;
using System.Collections.Generic;

namespace JiJi.Utilities
{
    public static class ActiveDirectoryUtility
    {
        public static string GetLDAPPathFromDN(string dn)
        {
            var domainNames = new List<string>();
            foreach (var part in GetDomainDNFromThisDN(dn).Split(','))
                domainNames.Add(part.Trim().Substring(3));
            return "LDAP://" + string.Join(".", domainNames) + "/" + dn;
        }

        public static string GetDomainDNFromThisDN(string path)
        {
            var domainParts = new List<string>();
            // Only the text after the last '/' counts, so a full LDAP path works too; the DC match
            // ignores case.
            foreach (var part in path.Substring(path.LastIndexOf('/') + 1).Split(','))
            {
                if (part.Trim().StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                    domainParts.Add(part.Trim());
            }
            return string.Join(",", domainParts);
        }
    }
}
