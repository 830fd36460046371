// Stand-in for WMI's System.Management, used only off Windows, where Mono's own
// ManagementObjectSearcher.Get() is not implemented. It holds just what 009_LoggedUsersProcesses
// calls and answers its one query, "Select * From Win32_Process Where ProcessID = N", from /proc.
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string m_query;

        public ManagementObjectSearcher(string queryString)
        {
            m_query = queryString;
        }

        /// <summary>
        /// One object for a running process; none for a process that is gone, as WMI answers.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match match = Regex.Match(m_query, @"^\s*Select \* From Win32_Process Where ProcessID = (\d+)\s*$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new NotSupportedException("Query not supported by this stand-in: " + m_query);

            var found = new ArrayList();
            int processId = int.Parse(match.Groups[1].Value);
            if (Directory.Exists("/proc/" + processId))
                found.Add(new ManagementObject(processId));
            return new ManagementObjectCollection(found);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly ArrayList m_objects;

        internal ManagementObjectCollection(ArrayList objects)
        {
            m_objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return m_objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private const uint GetOwnerSuccess = 0;
        private const uint GetOwnerPathNotFound = 9;

        private readonly int m_processId;

        internal ManagementObject(int processId)
        {
            m_processId = processId;
        }

        /// <summary>
        /// GetOwner fills args[0] with the user that owns the process (its real uid in
        /// /proc/N/status, named through /etc/passwd) and args[1] with the domain, and returns 0;
        /// a process that has gone meanwhile gives a nonzero code.
        /// </summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            if (methodName != "GetOwner")
                throw new NotSupportedException("Method not supported by this stand-in: " + methodName);

            string uid = null;
            try
            {
                foreach (string line in File.ReadAllLines("/proc/" + m_processId + "/status"))
                {
                    if (line.StartsWith("Uid:"))
                        uid = line.Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries)[1];
                }
            }
            catch (IOException)
            {
                return GetOwnerPathNotFound;
            }
            if (uid == null)
                return GetOwnerPathNotFound;

            string user = uid;
            foreach (string entry in File.ReadAllLines("/etc/passwd"))
            {
                string[] fields = entry.Split(':');
                if (fields.Length > 2 && fields[2] == uid)
                {
                    user = fields[0];
                    break;
                }
            }
            args[0] = user;
            args[1] = Environment.UserDomainName;
            return GetOwnerSuccess;
        }
    }
}
