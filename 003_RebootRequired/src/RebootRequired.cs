/*
 * Reports whether Windows has a pending reboot, judged only by whether the Session Manager key
 * holds a PendingFileRenameOperations value, and lists that value's entries.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace RebootRequired
{
    public class RebootRequired
    {
        public string DoWork()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Reboot required: ");
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager"))
            {
                if (key.GetValue("PendingFileRenameOperations") != null)
                {
                    builder.AppendLine("yes");
                    builder.AppendLine("Pending file rename:");
                    // The value is cast to string[], so a value of any other type throws; each
                    // entry is printed on its own line.
                    for (int i = 0; i < ((string[])key.GetValue("PendingFileRenameOperations")).Count(); i++)
                    {
                        builder.AppendLine(((string[])key.GetValue("PendingFileRenameOperations"))[i]);
                    }
                }
                else
                {
                    // No trailing newline here, unlike the "yes" branch.
                    builder.Append("no");
                }
            } //end using

            return builder.ToString();
        }
    }
}
