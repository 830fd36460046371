using System;
using System.Windows;
using Ixlevik.LMnext.ILU.ViewModel;

namespace Ixlevik.LMnext.ILU
{
    /// <summary>
    /// Interaction logic for App.xaml. With no switch the licence manager starts (StartILU); the
    /// installer runs the program at its end with -migrationHelp or -migrationReport to show only
    /// the migration help or the migration report. Switches are matched case-insensitively at any
    /// position; the first one found wins.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            LicenseManagerViewModel licenseManager = new LicenseManagerViewModel();

            for (int i = 0; e.Args != null && i < e.Args.Length; i++)
            {
                if (String.Compare(e.Args[i], "-migrationHelp", true) == 0)
                {
                    licenseManager.StartMigrationHelp();
                    return;
                }
                if (String.Compare(e.Args[i], "-migrationReport", true) == 0)
                {
                    licenseManager.StartMigrationReport();
                    return;
                }
            }

            licenseManager.StartILU();
        }
    }
}
