/*
 * Builds a text report of version details for every running process owned by the current user.
 * DoWork lists all processes, keeps those whose WMI owner string matches the environment's domain
 * and user name, and sorts them by process name. It then appends each one's module version block
 * from GetProcessInfo. GetProcessOwner runs a separate WMI query for every process, so the
 * report's cost grows with the process count.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Text;

namespace LoggedUsersProcesses
{
    class LoggedUsersProcesses
    {
        private string GetProcessOwner(int processId)
        {
            var query = "Select * From Win32_Process Where ProcessID = " + processId;
            var searcher = new ManagementObjectSearcher(query);
            var processList = searcher.Get();
            foreach (ManagementObject obj in processList)
            {
                // GetOwner writes its out parameters back into this array: index 0 receives the
                // user and index 1 the domain.
                var argList = new string[] { string.Empty, string.Empty };
                var returnVal = Convert.ToInt32(obj.InvokeMethod("GetOwner", argList));
                if (returnVal == 0)
                {
                    // For example, domain "CORP" and user "svc" give "CORP\svc", the same shape
                    // DoWork builds for the current user.
                    return argList[1] + "\\" + argList[0];
                }
            }
            return "NO OWNER";
        }

        /// <summary>
        /// Reading MainModule throws for processes whose modules cannot be read, so DoWork catches
        /// and skips them. Empty fields, and those a file without version information leaves null,
        /// are left out of the report.
        /// </summary>
        private string GetProcessInfo(Process process)
        {
            var processInfo = new StringBuilder();
            if (!string.IsNullOrEmpty(process.MainModule.FileVersionInfo.FileName))
            {
                processInfo.AppendFormat("File:                {0}\n", process.MainModule.FileVersionInfo.FileName);
            }
            if (!string.IsNullOrEmpty(process.MainModule.FileVersionInfo.InternalName))
            {
                processInfo.AppendFormat("InternalName:        {0}\n", process.MainModule.FileVersionInfo.InternalName);
            }
            if (!string.IsNullOrEmpty(process.MainModule.FileVersionInfo.OriginalFilename))
            {
                processInfo.AppendFormat("OriginalFilename:    {0}\n", process.MainModule.FileVersionInfo.OriginalFilename);
            }
            if (!string.IsNullOrEmpty(process.MainModule.FileVersionInfo.FileVersion))
            {
                processInfo.AppendFormat("FileVersion:         {0}\n", process.MainModule.FileVersionInfo.FileVersion);
            }
            if (!string.IsNullOrEmpty(process.MainModule.FileVersionInfo.FileDescription))
            {
                processInfo.AppendFormat("FileDescription:     {0}\n", process.MainModule.FileVersionInfo.FileDescription);
            }
            if (!string.IsNullOrEmpty(process.MainModule.FileVersionInfo.ProductName))
            {
                processInfo.AppendFormat("Product:             {0}\n", process.MainModule.FileVersionInfo.ProductName);
            }
            if (!string.IsNullOrEmpty(process.MainModule.FileVersionInfo.ProductVersion))
            {
                processInfo.AppendFormat("ProductVersion:      {0}\n", process.MainModule.FileVersionInfo.ProductVersion);
            }
            if (!string.IsNullOrEmpty(process.MainModule.FileVersionInfo.Language))
            {
                processInfo.AppendFormat("Language:            {0}\n", process.MainModule.FileVersionInfo.Language);
            }
            // The extra newline leaves a blank line between process blocks in the report.
            return processInfo + "\n";
        }

        public string DoWork()
        {
            // Starts as null. Concatenating onto null treats it as empty, so with no matching
            // process the result is just "\n".
            string userProcesses = null;
            var currentUser = Environment.UserDomainName + "\\" + Environment.UserName;
            // The comparison is ordinal and case-sensitive. An owner differing from the
            // environment name only in letter case is excluded.
            var processList = Process.GetProcesses().Where(c => GetProcessOwner(c.Id) == currentUser).OrderBy(c => c.ProcessName).ToArray();

            foreach (var process in processList)
            {
                try
                {
                    // Each block is built in its own StringBuilder. A process that throws partway
                    // therefore adds nothing, rather than a partial entry.
                    userProcesses += GetProcessInfo(process);
                }
                catch(Exception)
                {
                }
            }
            userProcesses += "\n";
            return userProcesses;
        }
    }
}
