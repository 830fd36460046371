/*
 * Reports free space on the drives that hold certain installed applications, which it finds
 * through the local machine registry. DoWork picks the registry root by operating system bitness.
 * GetPartitions walks the vendor subkeys below that root and collects the drive root of each
 * InstallInfo HomeDir value, skipping duplicates. DoWork then matches each root against the ready
 * drives and formats one line per match. The result is an empty string when the root key is
 * missing or no drive matches.
 */
namespace EmptyDiskSpace {

    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public class EmptyDiskSpace
    {
        /// <summary>
        /// Returns distinct drive roots in first-seen order; an absent root key yields an empty
        /// list rather than an exception.
        /// </summary>
        private List<string> GetPartitions(string path)
        {
            List<string> items = new List<string>();

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                if (key != null)
                {

                    foreach (string subkey in key.GetSubKeyNames())
                    {
                        // The match is substring-based and, like registry key names, ignores
                        // case, so any subkey name containing either word is scanned.
                        if (subkey.IndexOf("IxNetwork", StringComparison.OrdinalIgnoreCase) >= 0 || subkey.IndexOf("IxLoad", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // Each child is reopened by its full path from LocalMachine rather
                            // than from key, and keys two levels down are reached the same way.
                            using (RegistryKey subKeyVal = Registry.LocalMachine.OpenSubKey(path + "\\" + subkey))
                            {
                                foreach (string subsubkey in subKeyVal.GetSubKeyNames())
                                {
                                    // Product subkeys without an InstallInfo child or a HomeDir
                                    // value are skipped.
                                    using (RegistryKey homeDirKey = Registry.LocalMachine.OpenSubKey(path + "\\" + subkey + "\\" + subsubkey + "\\" + "InstallInfo"))
                                    {
                                        if (homeDirKey != null && homeDirKey.GetValue("HomeDir") != null)
                                        {                        
                                   
                                            // The cast needs HomeDir to be stored as a string
                                            // value; a value of another registry type would throw
                                            // here.
                                            string homeDir = (string)homeDirKey.GetValue("HomeDir");
                                            // The linear scan keeps the list free of duplicates,
                                            // so two installs on one drive report that drive once.
                                            bool found = false;
                                            foreach(string m in items)
                                            {
                                                // Only the text before the first directory separator is
                                                // kept, plus the separator, so "D:\Program Files\App"
                                                // becomes "D:\" and "/opt/App" becomes "/", the same form
                                                // DriveInfo.Name uses.
                                                if(m.Equals(homeDir.Split(Path.DirectorySeparatorChar)[0] + Path.DirectorySeparatorChar))
                                                {
                                                    found = true;
                                                }
                                            }
                                            if(!found)
                                                items.Add(homeDir.Split(Path.DirectorySeparatorChar)[0] + Path.DirectorySeparatorChar);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return items;
        }

        public string DoWork()
        {
            StringBuilder sb = new StringBuilder();
            List<String> partitions = new List<String>(); 
            string path = "";
            // On 64-bit Windows the 32-bit view of the software hive sits under Wow6432Node, so
            // the keys are read there.
            if (Environment.Is64BitOperatingSystem)
            {
                path = @"SOFTWARE\Wow6432Node\Ixlevik Communications";
            }
            else
            {
                path = @"SOFTWARE\Ixlevik Communications";
            }
            
            partitions = GetPartitions(path);

            foreach(string m in partitions)
            {
                // Drives are listed again for each root; a drive that is not ready is skipped
                // because reading its free space would fail.
                foreach (DriveInfo d in DriveInfo.GetDrives())
                {
                    if (d.IsReady == true && d.Name.Equals(m))
                    {
                        // Dividing AvailableFreeSpace by 1024 cubed gives GiB, so 53687091200
                        // bytes prints "50.0 GB"; AppendLine plus the embedded newline leaves a
                        // blank line after each entry.
                        sb.AppendLine(string.Format("Free space on {0} {1:0.0} GB\n", d.Name, d.AvailableFreeSpace / Math.Pow(1024, 3)));
                    }
                }
            }
            
            return sb.ToString();
        }
    }
}
