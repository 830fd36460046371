using System;
using Ixlevik.LMnext.Interfaces;
using LicensingMigrationCheckTool;
using Microsoft.Win32;

namespace Ixlevik.LMnext.GUI.ViewModel
{
    /// <summary>
    /// Offline migration of the local licence server to the new licensing system, and the report
    /// shown after it. The manager supplies the six window actions.
    /// </summary>
    public class MigrationViewModel : ViewModelBase
    {
        private const string LOCALHOST = "127.0.0.1";
        private bool m_migrationRunning;
        private bool m_migrationReportDue;
        private string m_hostId;
        private string m_offlineMigrationFile;
        private string m_migrationReportText;

        public MigrationViewModel()
        {
            MigrateCommand = new RelayCommand((param) => migrate(),
                                              (param) => !MigrationRunning && !string.IsNullOrEmpty(OfflineMigrationFile));
        }

        public Action ShowMigrationWindowAction { get; set; }
        public Action HideMigrationWindowAction { get; set; }
        public Action CloseMigrationWindowAction { get; set; }
        public Action ShowMigrationProgressWindowAction { get; set; }
        public Action HideMigrationProgressWindowAction { get; set; }
        public Action CloseMigrationProgressWindowAction { get; set; }

        public RelayCommand MigrateCommand { get; private set; }

        public bool MigrationRunning
        {
            get
            {
                return m_migrationRunning;
            }
            set
            {
                m_migrationRunning = value;
                OnPropertyChanged("MigrationRunning");
            }
        }

        /// <summary>The local host id, which the user needs to get the migration file.</summary>
        public string HostId
        {
            get
            {
                return m_hostId;
            }
            set
            {
                m_hostId = value;
                OnPropertyChanged("HostId");
            }
        }

        public string OfflineMigrationFile
        {
            get
            {
                return m_offlineMigrationFile;
            }
            set
            {
                m_offlineMigrationFile = value;
                OnPropertyChanged("OfflineMigrationFile");
            }
        }

        public string MigrationReportText
        {
            get
            {
                return m_migrationReportText;
            }
            set
            {
                m_migrationReportText = value;
                OnPropertyChanged("MigrationReportText");
            }
        }

        /// <summary>
        /// Asked of the migration check tool; its logger is set, disabled, when nobody set it.
        /// </summary>
        public bool IsHostMigrated()
        {
            if (App.LOGGER == null)
            {
                App.LOGGER = new DebugLogger(false, string.Empty, string.Empty);
            }
            return new MigrationCheck().IsHostMigrated();
        }

        /// <summary>True when a migration succeeded in this run and its report was not shown yet.</summary>
        public bool ShowMigrationReport()
        {
            return m_migrationReportDue;
        }

        public void GenerateMigrationReportText()
        {
            RunInBackground(() => ClientProxy.Instance.GetMigrationReport(LOCALHOST), (result) =>
            {
                MigrationReportText = result.Status ? Convert.ToString(result.Data) : result.FormattedError.Message;
            });
        }

        public void MigrationReportClosing()
        {
            m_migrationReportDue = false;
        }

        public void GetOfflineMigrationData()
        {
            RunInBackground(() => ClientProxy.Instance.GetHostId(LOCALHOST), (hostId) => HostId = hostId);
        }

        public void OpenOfflineMigrationFileDialog()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog() == true)
            {
                OfflineMigrationFile = dialog.FileName;
            }
        }

        /// <summary>
        /// The migration window hides and the modal progress window stays up until the migration
        /// ends. Success closes the progress window, whose closing starts the manager (report
        /// first), then the migration window; failure hides the progress window, brings the
        /// migration window back for another try and shows the error.
        /// </summary>
        private void migrate()
        {
            string file = OfflineMigrationFile;
            MigrationRunning = true;
            RunInBackground(() => ClientProxy.Instance.MigrateOffline(LOCALHOST, file), (result) =>
            {
                MigrationRunning = false;
                if (result.Status)
                {
                    m_migrationReportDue = true;
                    CloseMigrationProgressWindowAction();
                    CloseMigrationWindowAction();
                }
                else
                {
                    HideMigrationProgressWindowAction();
                    ShowMigrationWindowAction();
                    Messenger.NotifyColleagues("ShowErrorWindow", result);
                }
            });
            HideMigrationWindowAction();
            ShowMigrationProgressWindowAction();
        }
    }
}
