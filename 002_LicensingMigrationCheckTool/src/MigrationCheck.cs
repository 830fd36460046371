/*
 * Answers three questions for the startup code from files, the registry and the network: whether a
 * completed migration result exists, whether license files are present, and whether the
 * FR_API_GETITEMS endpoint answers. Paths start from Program Files (x86) on 64-bit Windows and
 * Program Files otherwise. IsHostMigrated also runs the chassis check, which may delete a registry
 * key, so calling it changes machine state. Every step logs through App.LOGGER, which must exist
 * first.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace LicensingMigrationCheckTool
{
	public class MigrationCheck
    {
        private const string MIGRATION_RESULT_FILENAME = @"Ixlevik\LicenseServerPlus\rehostingresult.xml";
        private const string ILU_LICENSES_BASE_DIR = @"\Ixlevik\LicenseServerPlus\licenses";
        private const string IRU_LICENSES_BASE_DIR = @"\Ixlevik\licensing\licenses";
		private const string FR_API_GETITEMS = "https://fulfillment.example/api/testing";
		/// <summary>
		/// A host ID read from a license counts only if it has exactly this many characters.
		/// </summary>
		private const int HOST_ID_LENGTH = 25;
		private const string TIMESTAMP_KEYWORD = "#TIMESTAMP";
		private const string SERVER_KEYWORD = "SERVER";
		private const string HOSTID_KEYWORD = "IXANVDH=";
		private const string REG_PATH_CHASSIS_SN = @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment";
		private const string REG_KEY = "ChassisSN";
		private const string REG_KEY_HOST_ID = ".meepo";

        /// <summary>
        /// Returns true only when the result file marks a successful rehost and the chassis check
        /// finds no differing host ID. Example: all markers present but isChassisRehostingNeeded
        /// true gives false; a missing or unreadable file gives false whatever the chassis says,
        /// though the chassis check, and its possible key deletion, still runs.
        /// </summary>
        public bool IsHostMigrated()
        {
            string migrationFile = getMigrationFileLocation();
			bool isHostMigrated = false;
			bool needsToRehostChassis;
			if (!string.IsNullOrEmpty(getMigrationFileLocation()))
			{
				try
				{
					string fileContent = string.Empty;

					using (StreamReader resultReader = new StreamReader(migrationFile))
					{
                        fileContent = resultReader.ReadToEnd();
                    }

                    // MigrationResult, <IsRehosted> true, <Status>true
                    if (fileContent.IndexOf(@"<MigrationResult") >= 0
						&& fileContent.IndexOf(@"<IsRehosted>true") >= 0
					    && fileContent.IndexOf(@"<Status>true") >= 0)
                    {
					    // Reached only when all three markers appear in the file; IndexOf returns
					    // -1 for a missing marker, and 0 for a root element with no XML
					    // declaration before it.
					    isHostMigrated = true;
				    }
				    else
				    {
					    isHostMigrated = false;
				    }
                }
				catch
                {
                    // if the migration file cannot be read, the host is treated as not migrated
                }
			}

			needsToRehostChassis = isChassisRehostingNeeded();
			App.LOGGER.WriteMessage($"Host migrated = {isHostMigrated}, chassis rehosting needed = {needsToRehostChassis}, returning = {isHostMigrated || needsToRehostChassis }");
			bool retVal = isHostMigrated;
			if (isHostMigrated)
				retVal = !needsToRehostChassis;
			return retVal;
		}

        /// <summary>
        /// Returns true when the IRU or the ILU license folder holds a matching file, that is when
        /// there are licenses to migrate. A file counts when its path ends with .lic, compared
        /// case-sensitively, and not with Ixlevik.lic; a missing folder counts as empty.
        /// </summary>
        public bool NeedsMigration()
        {
	        string basePath = string.Empty;

			if (Environment.Is64BitOperatingSystem)
			{
                basePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
			}
			else
			{
                basePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }

			IList<string> iruLicenses = new List<string>();
			IList<string> iluLicenses = new List<string>();

			if (Directory.Exists(basePath + IRU_LICENSES_BASE_DIR))
			{
				iruLicenses = new List<string>(Directory.GetFiles(basePath + IRU_LICENSES_BASE_DIR, "*.*").Where(s => s.EndsWith(".lic") && !s.EndsWith("Ixlevik.lic")));
            }

			if (Directory.Exists(basePath + ILU_LICENSES_BASE_DIR))
			{
				iluLicenses = new List<string>(Directory.GetFiles(basePath + ILU_LICENSES_BASE_DIR, "*.*").Where(s => s.EndsWith(".lic") && !s.EndsWith("Ixlevik.lic")));
            }

			bool retVal = (iruLicenses.Count > 0) || (iluLicenses.Count > 0);
			App.LOGGER.WriteMessage(">> NeedsMigration");
			App.LOGGER.WriteMessage($"Discovered IRU Licenses = \n\t{string.Join("\n", iruLicenses)}");
			App.LOGGER.WriteMessage($"Discovered ILU Licenses = \n\t{string.Join("\n", iluLicenses)}");
			App.LOGGER.WriteMessage($"returning {retVal}");
			App.LOGGER.WriteMessage("<< NeedsMigration");
			return retVal;
		}

        public bool IsHostOnline()
        {
			bool result = testFRConnection();
			App.LOGGER.WriteMessage($"<<>> IsHostOnline result = {result}");
			return result;
        }

		/// <summary>
		/// Returns true only on a hardware chassis whose first ILU license is in the new format and
		/// carries a 25-character host ID that differs from the stored registry value; in that case
		/// it deletes the key and returns true even if the deletion fails.
		/// </summary>
		private bool isChassisRehostingNeeded()
        {
			bool isHWChassis = false;
            // check if this chassis is a real one...
            try
            {
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_PATH_CHASSIS_SN, false))
				{
					if (key == null)
						isHWChassis = false;
					else
					{
						// A chassis is recognized by the presence of the ChassisSN value alone;
						// its content is never compared.
						if (key.GetValue(REG_KEY) != null)
							isHWChassis = true;
					}
				}
			}
			catch
			{
				// registry key cannot be read -> ignore it
			}

			App.LOGGER.WriteMessage($"Hw chassis = {isHWChassis}");

			if (!isHWChassis)
				return false;
            // check the licensing lic file format to see if it contains the right Host Id
            // presumption based on the fact that we found the registry key
            // check only one ILU license
            // if license format is right, then check the host id in it against the registry value
            string basePath = string.Empty;

            if (Environment.Is64BitOperatingSystem)
            {
                basePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            }
            else
            {
                basePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }

            IList<string> iluLicenses = new List<string>();

			if (Directory.Exists(basePath + ILU_LICENSES_BASE_DIR))
			{
				iluLicenses = new List<string>(Directory.GetFiles(basePath + ILU_LICENSES_BASE_DIR, "*.*").Where(s => s.EndsWith(".lic") && !s.EndsWith("Ixlevik.lic")));
            }

			App.LOGGER.WriteMessage($"Discovered ILU Licenses = \n\t{string.Join("\n", iluLicenses)}");
			string hostId = string.Empty;
			bool isNewLicenseFormat = false;
			// Only the first license file is ever read: the outer loop breaks after it, whether
			// parsing succeeded or threw.
			foreach (string licFile in iluLicenses)
			{
				try
				{
                    foreach (string line in File.ReadAllText(licFile).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
					{
						// The search stops at the first SERVER line holding the keyword, so a
						// #TIMESTAMP line that comes after it is never seen and the format stays
						// old.
						if (line.StartsWith(TIMESTAMP_KEYWORD))
							isNewLicenseFormat = true;
						if (line.StartsWith(SERVER_KEYWORD) && line.Contains(HOSTID_KEYWORD))
						{
							// The host ID is everything after the last keyword on that line.
							// Example: a SERVER line ending in the keyword plus 25 characters
							// yields exactly those 25; any trailing text lengthens it and fails
							// the length test.
							hostId = line.Substring(line.LastIndexOf(HOSTID_KEYWORD));
							hostId = hostId.Substring(HOSTID_KEYWORD.Length);
							break;
						}
					}
				break;
                }
                catch
                {
					break;
                }
			}

            App.LOGGER.WriteMessage($"New license format = {isNewLicenseFormat}, License Host ID = {hostId}");

            if ((isNewLicenseFormat) && (!string.IsNullOrEmpty(hostId)) && (hostId.Length == HOST_ID_LENGTH))
			{
				string regVal = null;
                // check the REG_KEY_HOST_ID
                try
				{
					using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(REG_KEY_HOST_ID, false))
					{
						// Reads the key's default value; if the key is missing or unreadable,
						// regVal stays null and no deletion happens.
						regVal = key.GetValue("") as string; 
					}
					App.LOGGER.WriteMessage($"REG key value = {regVal}");
				}
				catch
				{
				}

				// Only a stored ID that differs triggers deletion; an equal ID falls through to
				// false.
				if ((regVal != null) && (!string.Equals(regVal, hostId)))
				{
                    // Delete the key
                    // therefore it will need to request a new one
					try
					{
						App.LOGGER.WriteMessage("Deleting the REG Key...");
						Registry.ClassesRoot.DeleteSubKey(REG_KEY_HOST_ID);
					}
					catch
					{
					}
					return true;
                }
            }
			return false;
        }

        /// <summary>
        /// Looks first under the Program Files base, then in the tool's own folder, and returns the
        /// first existing path, or an empty string when neither exists; the trailing-backslash
        /// checks keep exactly one separator before the relative name.
        /// </summary>
        private string getMigrationFileLocation()
        {
            string basePath = string.Empty;

            if (Environment.Is64BitOperatingSystem)
            {
                basePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            }
            else
            {
                basePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }

            string pathToCheck = basePath;
            // First check if the file exists in the Program Files folder

            if (pathToCheck.EndsWith(@"\"))
            {
                pathToCheck += MIGRATION_RESULT_FILENAME;
            }
            else
            {
                pathToCheck += @"\" + MIGRATION_RESULT_FILENAME;
            }

            if (!File.Exists(pathToCheck))
            {
                // file not found, search in the application folder
                pathToCheck = AppDomain.CurrentDomain.BaseDirectory;
                if (pathToCheck.EndsWith(@"\"))
                {
                    pathToCheck += MIGRATION_RESULT_FILENAME;
                }
                else
                {
                    pathToCheck += @"\" + MIGRATION_RESULT_FILENAME;
                }
            }

            // We need to search where the file is
            if (File.Exists(pathToCheck))
            {
                // The file was found, we need to check its contents
                return pathToCheck;
            }
            else
            {
                // the migration file does not exist
                return string.Empty;
            }
        }

        /// <summary>
        /// Any HTTP answer counts as reachable: a normal response gives true, and an error status
        /// arrives as a ProtocolError WebException, which also gives true. A timeout after 5
        /// seconds, a name or connection failure, or another web error gives false.
        /// </summary>
        private bool testFRConnection()
        {
            try
            {
                string requestContent = "{}";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(FR_API_GETITEMS);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.Method = "POST";
                request.ContentType = "text/json";
                request.Proxy = WebRequest.DefaultWebProxy;

                request.Timeout = 5000;

                StreamWriter writer = new StreamWriter(request.GetRequestStream());
                writer.Write(requestContent);
                writer.Flush();
                writer.Close();

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response != null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

    }
}
