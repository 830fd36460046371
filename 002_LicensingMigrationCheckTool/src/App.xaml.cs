/*
 * Decides which exit code the installer gets for a license server upgrade. OnStartup first calls
 * init to build the shared static logger, which every MigrationCheck call writes through. It then
 * asks MigrationCheck, in a fixed order, about the migration result, then the license files, then
 * whether the server can be reached. Only the -gui argument lets it show the online or offline
 * info window, and every path ends in Environment.Exit, so exactly one code is returned.
 */
using System;
using System.Windows;

namespace LicensingMigrationCheckTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
		readonly string ENV_MIGRATION_TOOL_LOGGING = "ILU_MIGRATION_TOOL_LOGGING";
		readonly string DefaultLogLocation = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Ixlevik", "LicenseServerPlus", "logs");
		const string DefaultLogName = "iluMigrationTool";
		/// <summary>
		/// Set once by init; MigrationCheck and the exit messages use it without a null check, so
		/// init must run before any of them.
		/// </summary>
		public static DebugLogger LOGGER { get; set; }
		
		const int LICENSE_SERVER_IS_MIGRATED = 0;
		const int LICENSE_SERVER_IS_NOT_MIGRATED = 0;
		
		/// <summary>
		/// Exit codes read by the installer: 0 migrated, 1 not migrated and online or continuing, 2
		/// offline without GUI, 3 offline and cancelled by the user; both base constants are 0, so
		/// the members run 0 to 3.
		/// </summary>
		enum returnCodes
		{
			kHostMigrated = LICENSE_SERVER_IS_MIGRATED,							// host was migrated , returning 0
			kHostNotMigratedOnline = LICENSE_SERVER_IS_NOT_MIGRATED + 1,		// host is not migrated,online , returning 1
			kHostNotMigratedOfflineContinue = LICENSE_SERVER_IS_NOT_MIGRATED + 2, // host is not migrated,offline -> continue , returning 2
			kHostNotMigratedOfflineCancel = LICENSE_SERVER_IS_NOT_MIGRATED + 3, // host is not migrated,offline -> cancel , returning  3
		}
		
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
			init();
            MigrationCheck checker = new MigrationCheck();
			bool isInteractive = false;
			if ((e.Args != null) && (e.Args.Length > 0))
			{
				for (int i = 0; i < e.Args.Length; i++)
				{
					// Matched case-insensitively at any position, so -GUI or -Gui also turns on
					// the windows.
					if (String.Compare(e.Args[i], "-gui", true) == 0)
					{
						isInteractive = true;
						break;
					}
				}
			}
			LOGGER.WriteMessage("Started...");
			// first check if host was physically moved
            if (checker.IsHostMigrated())
            {
                Console.WriteLine("If the machine is migrated -> exit and continue with normal installation");
				LOGGER.WriteMessage($"Exiting with code = <{Enum.GetName(typeof(returnCodes), LICENSE_SERVER_IS_MIGRATED)}> ...");
				Environment.Exit((int)returnCodes.kHostMigrated);
			}

			// NeedsMigration returns false when neither license folder holds a .lic file, so a
			// fresh install exits here with code 1 before the network is tried; only a machine
			// with licenses to migrate reaches the online check.
			if (!checker.NeedsMigration())
			{
				Console.WriteLine("Fresh install -> returnCodes.kHostMigrated");
				LOGGER.WriteMessage($"Exiting with code = <{Enum.GetName(typeof(returnCodes), returnCodes.kHostNotMigratedOnline)}> ...");
				Environment.Exit((int)returnCodes.kHostNotMigratedOnline);
			}

			if (checker.IsHostOnline())
            {
                if (isInteractive)
                {
					var onlineWindow = new OnlineMigrationInfoWindow();
					onlineWindow.ShowDialog();
				}
				Console.WriteLine("Host is not migrated & online -> returnCodes.kHostNotMigratedOnline");
				LOGGER.WriteMessage($"Exiting with code = <{Enum.GetName(typeof(returnCodes), returnCodes.kHostNotMigratedOnline)}> ...");
				Environment.Exit((int)returnCodes.kHostNotMigratedOnline);
			}
			
			// Offline with -gui: the window's ReturnValue is 0 for Continue or for a closed
			// window, which compares equal to kHostMigrated and exits with 1, while Cancel gives
			// 3.
			if (isInteractive)
			{
				OfflineMigrationInfoWindow offlineWindow = new OfflineMigrationInfoWindow();
				offlineWindow.ShowDialog();
				if (offlineWindow.ReturnValue == (int)returnCodes.kHostMigrated)
				{
					Console.WriteLine("returnCodes.kHostNotMigratedOnline");
					LOGGER.WriteMessage($"Exiting with code = <{Enum.GetName(typeof(returnCodes), returnCodes.kHostNotMigratedOnline)}> ...");
					Environment.Exit((int)returnCodes.kHostNotMigratedOnline);
				}
				else
				{
					Console.WriteLine("returnCodes.kHostNotMigratedOfflineCancel");
					LOGGER.WriteMessage($"Exiting with code = <{Enum.GetName(typeof(returnCodes), returnCodes.kHostNotMigratedOfflineCancel)}> ...");
					Environment.Exit((int)returnCodes.kHostNotMigratedOfflineCancel);
				}
			}
			
			// Offline without -gui never asks the user and always returns 2.
			Console.WriteLine("returnCodes.kHostNotMigratedOfflineContinue");
			LOGGER.WriteMessage($"Exiting with code = <{Enum.GetName(typeof(returnCodes), returnCodes.kHostNotMigratedOfflineContinue)}> ...");
			Environment.Exit((int)returnCodes.kHostNotMigratedOfflineContinue);
		}
		
        private void init()
        {
			bool enableLogging = false;
			try
			{
				// Any non-empty value enables logging; the catch keeps a failed environment read
				// from stopping startup.
				if (!string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable(ENV_MIGRATION_TOOL_LOGGING)))
					 enableLogging = true;
			}
			catch
			{
				// No debug logging
			}
			LOGGER = new DebugLogger(enableLogging, DefaultLogLocation, DefaultLogName);
		}
    }
}
