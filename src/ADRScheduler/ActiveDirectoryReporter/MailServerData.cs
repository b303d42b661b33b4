/*
 * Reads the mail server settings from SMTPConfig.xml in the folder of the running assembly;
 * XmlSerializer fills the public fields from elements of the same names, and a missing file makes
 * File.OpenRead throw.
 */
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace ActiveDirectoryReporter
{
    public class MailServerData
    {
        public string UserName;
        public string Password;
        public string SMTPServer;
        public string SMTPPort;
        public string TimeOut;
        public bool UseSSL;
        public bool isHighPriority;

        public static MailServerData Load()
        {
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SMTPConfig.xml");
            using (var stream = File.OpenRead(path))
                return (MailServerData)new XmlSerializer(typeof(MailServerData)).Deserialize(stream);
        }
    }
}
