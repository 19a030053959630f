// Stands in for the Unity engine: SystemInfo, the computer's name and a stable identifier of it.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }

        // Lower-case hex SHA-1 of /etc/machine-id (or of the machine name when that file is missing).
        public static string deviceUniqueIdentifier
        {
            get
            {
                string source = Environment.MachineName;
                try
                {
                    if (File.Exists("/etc/machine-id"))
                        source = File.ReadAllText("/etc/machine-id").Trim();
                }
                catch (Exception)
                {
                }
                using (SHA1 sha1 = SHA1.Create())
                {
                    byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(source));
                    StringBuilder builder = new StringBuilder();
                    foreach (byte b in hash)
                        builder.Append(b.ToString("x2"));
                    return builder.ToString();
                }
            }
        }
    }
}
