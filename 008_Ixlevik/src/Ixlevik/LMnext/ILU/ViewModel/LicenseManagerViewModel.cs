/*
 * Drives the license manager's main window. It tracks the selected license server, the logged-in
 * user and the running long operations, and it opens the manager's modal dialogs. Activate,
 * deactivate and sync first run a connectivity test on a BackgroundWorker while a modal test
 * window is shown; the completion handler then opens the matching dialog or falls back to an
 * offline request window. Other view models reach this one through string messages registered on
 * Messenger, which open or close windows and set or clear OperationsInProgress flags. Those flags
 * and LicenseServerConnectable decide which commands can execute. Startup goes through StartILU,
 * which shows the migration flow first when the host is not yet migrated.
 */
using ElroVio;
using LoginGui;
using LoginGui.DataStructures;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Ixlevik.LMnext.GUI;
using Ixlevik.LMnext.GUI.ViewModel;
using Ixlevik.LMnext.Interfaces;
using System.ComponentModel;
using System.IO;

namespace Ixlevik.LMnext.ILU.ViewModel
{
    public class LicenseManagerViewModel : ViewModelBase, ICanClose
    {
        #region Members
        /// <summary>
        /// Shared by all instances. IsChecked swaps ToggleImg between this image and LineByLineImg,
        /// so both relative URIs must resolve to resources the running application can load.
        /// </summary>
        private static BitmapImage ByProductImg = new BitmapImage(new Uri("/Resources/byGroup.png", UriKind.Relative));
        private static BitmapImage LineByLineImg = new BitmapImage(new Uri("/Resources/lineByLine.png", UriKind.Relative));

        private string m_logoutCaption = string.Empty;
        private LicenseServerViewModel _activeLicenseServer;
        /// <summary>
        /// Each dialog field like this one is non-null only while its dialog is open. The show
        /// method assigns it, ShowDialog blocks until the window closes, and then the field is set
        /// back to null. This lets the matching Close message handler in registerMessageListeners
        /// close the window from elsewhere, and do nothing when it is not open.
        /// </summary>
        private ActivateLicenseWindow m_activateLicenseWindow = null;
        private FRConnectivityTestWindow m_FRConnectivityTestWindow = null;
        private bool m_loginEnabled;
        private bool m_logoutButtonVisible;
        private bool m_isLoginOffline;
        private GuiUserInfo m_currentUser;
        private ApplicationInfo m_iluLoginAppInfo;
        private bool m_toggleIsChecked = false;
        private OfflineActivationWindow m_offlineActivationWindow = null;
        private DeactivateLicenseWindow m_deactivateLicenseWindow = null;
        private bool m_deactivationButtonEnabled = false;
        private DiagnosticsWindow m_diagnosticsWindow = null;
        private FloatingLicenseStatisticsWindow m_floatingLicensesWindow = null;
        private FloatingLicenseStatisticsViewModel m_floatingLicenseStatisticsViewModel = null;
        private FeatureListViewModel _featureListViewModel;
        /// <summary>
        /// Created once in the constructor and kept for the whole lifetime. Each sync subscribes
        /// onSyncComplete to its SyncCompleted event, and onSyncComplete unsubscribes again when it
        /// runs.
        /// </summary>
        private readonly SyncViewModel m_syncViewModel;
        private LicenseServerListViewModel _licenseServerListViewModel;
        private MigrationViewModel _migrationViewModel;
        private ActivationWindowHelpViewModel _activationHelpViewModel;
        /// <summary>
        /// Starts on the line-by-line image and text, which is the same state IsChecked switches
        /// back to when it is set to false.
        /// </summary>
        private BitmapImage m_toggleImg = LineByLineImg;
        private string m_toggleText = "Line By Line";
        /// <summary>
        /// Bit flags of LongRunningOperations. Always change them through OperationsInProgress, so
        /// that the property notification, the Messenger message and the command requery all go
        /// out.
        /// </summary>
        private LongRunningOperations m_longRunningOperations;
        /// <summary>
        /// Copied into OperationText each time feature loading starts. A sync overwrites it with
        /// its own waiting text.
        /// </summary>
        private string DefaultOperationText = "Loading...";
        private string m_operationText;
        /// <summary>
        /// Set only from the "LicenseServerConnectable" message. Through canExecuteCommand it gates
        /// activation, deactivation, sync and offline import.
        /// </summary>
        private bool m_licenseServerConnectable;
        private ErrorWindow m_errorWindow;
        private OfflineRequestWindow m_offlineRequestWindow;
        private ReceiptFileWindow m_receiptFileWindow;
        private ConfirmationCodeWindow m_confirmationCodeWindow;
        private MigrationWindow m_migrationWindow;
        private MigrationProgressWindow m_migrationProgressWindow;
        private MigrationReportWindow m_migrationReportWindow;
        private ActivationHelpWindow m_activationHelpWindow;

        #endregion

        #region Public properties
        /// <summary>
        /// Setting this raises the change notification at once and then, on a new worker, passes
        /// the logged-in user to the new server's host and reads the server's HostId. Setting it to
        /// null clears the selection without starting a worker.
        /// </summary>
        public LicenseServerViewModel ActiveLicenseServer
        {
            get
            {
                return _activeLicenseServer;
            }
            set
            {
                _activeLicenseServer = value;
                OnPropertyChanged("ActiveLicenseServer");
                if (value == null)
                {
                    return;
                }

                // A new worker is created on every set, so quick successive selections can run
                // side by side. Each one works only on the server it was handed.
                BackgroundWorker setCurrentUserInfoWorker = new BackgroundWorker();
                setCurrentUserInfoWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
                {
                    LicenseServerViewModel licenseServerViewModel = (LicenseServerViewModel)e.Argument;                                    

                    // With no user logged in, only the host id is read. OnLoggedIn sends the user
                    // info later, to whatever server is active at that time.
                    if (m_currentUser != null)
                    {
                        // A null or empty Name is sent as an empty string. Email is passed on
                        // unchanged.
                        ClientProxy.Instance.SetLoggedUserInfo(licenseServerViewModel.Host, new LoggedUserInfo
                        {
                            Name = string.IsNullOrEmpty(m_currentUser.Name) ? "" : m_currentUser.Name,
                            Email = m_currentUser.Email
                        });
                    }

                    // HostId is written to the worker argument, the server this ran for, so a
                    // selection change meanwhile cannot give the newer server this host's id. The
                    // notification is raised from the worker thread.
                    licenseServerViewModel.HostId = ClientProxy.Instance.GetHostId(licenseServerViewModel.LicenseServer.Host);
                    OnPropertyChanged("ActiveLicenseServer");
                };
                // The new server is handed over as the worker argument rather than read back from
                // _activeLicenseServer inside the worker.
                setCurrentUserInfoWorker.RunWorkerAsync(value);                
            }
        }

        public RelayCommand ActivateLicense { get; set; }

        /// <summary>
        /// Used to open the view
        /// </summary>
        public Action ShowManagerWindowAction { get; set; }

        /// <summary>
        /// Used to close the manager window
        /// </summary>
        public Action CloseManagerWindowAction { get; set; }
      
        /// <summary>
        /// Holds the logout caption: "(name)" after login, "Logout" after logout and "Not logged
        /// in" in offline mode.
        /// </summary>
        public string LogoutButtonText
        {
            get
            {
                return m_logoutCaption;
            }
            set
            {
                m_logoutCaption = value;
                OnPropertyChanged("LogoutButtonText");
            }
        }

        public bool LoginEnabled
        {
            get
            {
                return m_loginEnabled;
            }

            set
            {
                m_loginEnabled = value;
                OnPropertyChanged("LoginEnabled");
            }
        }

        public bool LogoutButtonVisible
        {
            get
            {
                return m_logoutButtonVisible;
            }

            set
            {
                m_logoutButtonVisible = value;
                OnPropertyChanged("LogoutButtonVisible");
            }
        }

        /// <summary>
        /// Setting this also hides the logout button when offline and shows it when online.
        /// LogoutButtonVisible raises its own change before IsLoginOffline does.
        /// </summary>
        public bool IsLoginOffline
        {
            get
            {
                return m_isLoginOffline;
            }
            set
            {
                m_isLoginOffline = value;
                LogoutButtonVisible = !m_isLoginOffline;

                OnPropertyChanged("IsLoginOffline");
            }
        }

        public RelayCommand Login
        {
            get;
            set;
        }

        public RelayCommand Logout
        {
            get;
            set;
        }

        public RelayCommand ChangePassword
        {
            get;
            set;
        }

        #region Login module notification

        /// <summary>
        /// Reads the user from the login manager. When a user is present, it updates the caption
        /// and, if a server is active, sends that server the user's name and email.
        /// </summary>
        private void OnLoggedIn()
        {
            m_currentUser = GuiLoginManager.Instance.CurrentUserDetails;

            if (m_currentUser != null)
            {
                // The name is used unless it is null, empty or whitespace. For a name of only
                // spaces, the caption becomes the email in parentheses.
                LogoutButtonText = string.Format("({0})",
                    string.IsNullOrWhiteSpace(m_currentUser.Name) ? m_currentUser.Email : m_currentUser.Name);
                // Runs only when a server with a non-empty host is selected. Otherwise the user
                // info reaches a server through ActiveLicenseServer's worker on the next
                // selection.
                if(_activeLicenseServer!=null && !string.IsNullOrEmpty(_activeLicenseServer.Host))
                {
                    ClientProxy.Instance.SetLoggedUserInfo(_activeLicenseServer.Host, new LoggedUserInfo
                        {
                            Name = string.IsNullOrEmpty(m_currentUser.Name)? "" : m_currentUser.Name,
                            Email = m_currentUser.Email
                        });
                }                
            }
        }

        /// <summary>
        /// Forgets the user, resets the caption and closes every ClientProxy connection. Any later
        /// server call has to connect again.
        /// </summary>
        private void OnLoggedOut()
        {
            m_currentUser = null;
            LogoutButtonText = "Logout";
            ClientProxy.Instance.CloseAllConnections();
        }

        /// <summary>
        /// Logs out and immediately starts a new login, so the login prompt comes back right away
        /// instead of leaving the manager without a user.
        /// </summary>
        private void OnLogoutCommand()
        {
            GuiLoginManager.Instance.Logout();

            PerformLogin();
        }

        private void OnChangePassword()
        {
            GuiLoginManager.Instance.ChangePassword();
        }

        private void OnOnlineModeEnabled()
        {
            IsLoginOffline = false;
        }

        /// <summary>
        /// The caption is set before IsLoginOffline becomes true. That setter then hides the logout
        /// button.
        /// </summary>
        private void OnOfflineModeEnabled()
        {
            LogoutButtonText = "Not logged in";
            IsLoginOffline = true;
        }

        #endregion Login module notification

        /// <summary>
        /// Enables login in the view and starts the login manager with the application info built
        /// in the constructor.
        /// </summary>
        public void PerformLogin()
        {            
            LoginEnabled = true;
            GuiLoginManager.Instance.Login(m_iluLoginAppInfo);
        }

        /// <summary>
        /// Each call queries ClientProxy again for the host's settings and blocks until they
        /// arrive. Nothing is cached; only the AuthRequired flag is returned.
        /// </summary>
        public bool IsAuthRequired(string dns)
        {
            LicenseServerSettings settings = ClientProxy.Instance.GetUserAuthSettings(dns);
                      
            return settings.AuthSettings.AuthRequired;
        }

        /// <summary>
        /// Uses the same settings query as IsAuthRequired, but returns the server's Status flag
        /// instead of the auth flag.
        /// </summary>
        public bool IsLicenseServerUp(string dns)
        {
            LicenseServerSettings settings = ClientProxy.Instance.GetUserAuthSettings(dns);

            return settings.Status;
        }

        /// <summary>
        /// The fixed product name and Version, separated by a single space.
        /// </summary>
        public string AppTitle
        {
            get
            {
                return string.Format("{0} {1}", "ElroVio", Version);
            }
        }

        public static string Version
        {
            get
            {
                string version = "1.0.0.0";
                var attrs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
                if (attrs.Length > 0)
                {
                    version = ((AssemblyFileVersionAttribute)attrs[0]).Version;
                }
                return version;
            }
        }

        /// <summary>
        /// Besides its own notification, this keeps ToggleText and ToggleImg in step: unchecked
        /// shows line-by-line, checked shows by-product.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return m_toggleIsChecked;
            }
            set
            {
                this.m_toggleIsChecked = value;
                OnPropertyChanged("IsChecked");
                if (!m_toggleIsChecked)
                {
                    ToggleText = "Line By Line";
                    ToggleImg = LineByLineImg;
                }
                else
                {
                    ToggleText = "By Product";
                    ToggleImg = ByProductImg;
                }
            }
        }

        public BitmapImage ToggleImg
        {
            get
            {
                return this.m_toggleImg;
            }
            set
            {
                this.m_toggleImg = value;
                OnPropertyChanged("ToggleImg");
            }
        }

        public string ToggleText
        {
            get
            {
                return this.m_toggleText;
            }
            set
            {
                this.m_toggleText = value;
                OnPropertyChanged("ToggleText");
            }
        }
        #endregion Public properties

        /// <summary>
        /// The BackgroundWorker is started before the test window opens, because ShowDialog blocks
        /// this method until activateLicenseCommandCompleted closes that window. The completion
        /// handler runs through the dialog's message loop.
        /// </summary>
        private void executeActivateLicenseCommand()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(testFRConnectivityDoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(activateLicenseCommandCompleted);
            worker.RunWorkerAsync();
            this.showFRConnectivityTestWindow();
        }

        /// <summary>
        /// Outcome of testFRConnectivityDoWork. proxyHost and useProxy stay empty and false unless
        /// the test fell back to the local loopback address.
        /// </summary>
        internal struct FrConnectionResult
        {
            public bool status;
            public string proxyHost;
            public bool useProxy;
        }

        private void testFRConnectivityDoWork(object sender, DoWorkEventArgs e)
        {
            OperationResult rez = ClientProxy.Instance.DiagnoseServer(LicenseServerListViewModel.SelectedServer.LicenseServer.Host, eDiagnoseOption.Connectivity);
                        
            FrConnectionResult res = new FrConnectionResult();
            res.proxyHost = string.Empty;
            if (!rez.Status && (!isLocalIpAddress(LicenseServerListViewModel.SelectedServer.LicenseServer.Host)))
            {
                rez = ClientProxy.Instance.DiagnoseServer("127.0.0.1", eDiagnoseOption.Connectivity);
                res.proxyHost = "127.0.0.1";
                res.useProxy = true;
            }

            res.status = rez.Status;
            e.Result = res;
        }

        /// <summary>
        /// Closes the test window first, which ends the blocking ShowDialog in
        /// executeActivateLicenseCommand. It then opens the activation dialog on success, or the
        /// offline request window on failure.
        /// </summary>
        private void activateLicenseCommandCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.closeFRConnectivityTestWindow();
            FrConnectionResult res = (FrConnectionResult)e.Result;
            
            if (res.status)
            {
                // The help window is modal and opens before the activation dialog, unless the user
                // chose not to see it again.
                if (!ActivationHelpViewModel.DontShowNextTimeIsChecked)
                {
                    showActivationHelpWindow();
                }

                this.m_activateLicenseWindow = new ActivateLicenseWindow();

                // The activation dialog gets the selected host and the proxy choice made by the
                // connectivity test.
                this.m_activateLicenseWindow.DataContext = new ActivateLicenseWindowViewModel(
                                                                this.LicenseServerListViewModel.SelectedServer.LicenseServer.Host,
                                                                res.proxyHost,
                                                                res.useProxy
                                                                );

                this.m_activateLicenseWindow.ShowDialog();
                // Cleared after the dialog closes, so the "CloseActivateLicenseWindow" message
                // does nothing from then on.
                this.m_activateLicenseWindow = null;
            }
            else
            {
                showOfflineRequestWindow("Activate License");
            }
        }

        /// <summary>
        /// Bound in setupCommands to the offline request window with the "Import License File"
        /// caption.
        /// </summary>
        public RelayCommand OfflineActivation { get; set; }

        private void executeOfflineActivationCommand()
        {
            this.m_offlineActivationWindow = new OfflineActivationWindow();
            this.m_offlineActivationWindow.ShowDialog();
            this.m_offlineActivationWindow = null;
        }

        /// <summary>
        /// OperationInProgress is set before ShowDialog, and the call returns only after
        /// closeFRConnectivityTestWindow closes the window.
        /// </summary>
        private void showFRConnectivityTestWindow()
        {
            this.m_FRConnectivityTestWindow = new FRConnectivityTestWindow();
            this.m_FRConnectivityTestWindow.OperationInProgress = true;
            this.m_FRConnectivityTestWindow.ShowDialog();
        }

        /// <summary>
        /// Clears OperationInProgress before calling Close and then drops the reference. It expects
        /// the window opened by showFRConnectivityTestWindow to still exist.
        /// </summary>
        private void closeFRConnectivityTestWindow()
        {
            this.m_FRConnectivityTestWindow.OperationInProgress = false;
            this.m_FRConnectivityTestWindow.Close();
            m_FRConnectivityTestWindow = null;
        }
        public RelayCommand DeactivateLicense { get; set; }

        /// <summary>
        /// Set by the "LicensesCheckedStateChanged" message. This is separate from the
        /// DeactivateLicense command's CanExecute, which checks only connectivity and operations.
        /// </summary>
        public bool DeactivationButtonEnabled
        {
            get
            {
                return this.m_deactivationButtonEnabled;
            }
            set
            {
                this.m_deactivationButtonEnabled = value;
                OnPropertyChanged("DeactivationButtonEnabled");
            }
        }
        /// <summary>
        /// Same test-then-dialog flow as executeActivateLicenseCommand, finished by
        /// deactivateLicenseCommandCompleted.
        /// </summary>
        private void executeDeactivateLicenseCommand()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(testFRConnectivityDoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deactivateLicenseCommandCompleted);
            worker.RunWorkerAsync();
            this.showFRConnectivityTestWindow();

        }

        private void deactivateLicenseCommandCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.closeFRConnectivityTestWindow();
            FrConnectionResult res = (FrConnectionResult)e.Result;            
            
            if (res.status)
            {
                this.m_deactivateLicenseWindow = new DeactivateLicenseWindow();
                // Takes the checked licenses as they are at the moment the dialog opens; the
                // dialog view model works on that list.
                List<LicenseInfoGui> licenseList = this.FeatureListViewModel.GetCheckedLicensesList();

                this.m_deactivateLicenseWindow.DataContext = new DeactivateLicenseWindowViewModel(
                                                                    LicenseServerListViewModel.SelectedServer.LicenseServer.Host,
                                                                    res.proxyHost,
                                                                    res.useProxy,
                                                                    licenseList);

                this.m_deactivateLicenseWindow.ShowDialog();
                this.m_deactivateLicenseWindow = null;
            }
            else
            {
                showOfflineRequestWindow("Deactivate License");
            }
        }

        public RelayCommand SyncLicenseServer { get; set; }

        /// <summary>
        /// Same connectivity-test flow; syncLicenseCommandCompleted starts the actual sync.
        /// </summary>
        private void executeSyncLicenseServerCommand()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(testFRConnectivityDoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(syncLicenseCommandCompleted);
            worker.RunWorkerAsync();
            this.showFRConnectivityTestWindow();
        }

        private void syncLicenseCommandCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.closeFRConnectivityTestWindow();
            FrConnectionResult res = (FrConnectionResult)e.Result;

            if (res.status)
            {
                // Sets the Sync flag before starting. This makes CanClose false and disables the
                // gated commands until onSyncComplete clears the flag.
                OperationsInProgress |= LongRunningOperations.Sync;
                this.OperationText = "Please wait while syncing Licensing Server...";
                // Subscribes before SyncLicenseServer is called, so the completion cannot arrive
                // before the handler is attached.
                m_syncViewModel.SyncCompleted += onSyncComplete;

                m_syncViewModel.SyncLicenseServer(res.proxyHost, res.useProxy);
            }
            else
            {
                showOfflineRequestWindow("Synchronize licenses");
            }
        }

        public RelayCommand Diagnostics { get; set; }

        /// <summary>
        /// Skips the connectivity test and requires only that no operation is running, so
        /// diagnostics stay available for a server that cannot be reached.
        /// </summary>
        private void executeDiagnosticsCommand()
        {
            this.m_diagnosticsWindow = new DiagnosticsWindow();
            m_diagnosticsWindow.DataContext = new DiagnosticsViewModel(LicenseServerListViewModel.SelectedServer.LicenseServer.Host);
            this.m_diagnosticsWindow.ShowDialog();
            this.m_diagnosticsWindow = null;
        }

        /// <summary>
        /// Clears only the Sync bit, unsubscribes so repeated syncs do not stack handlers, and
        /// reloads the features. The result itself is not read here.
        /// </summary>
        private void onSyncComplete(OperationResult result)
        {
            OperationsInProgress &= ~LongRunningOperations.Sync;
            m_syncViewModel.SyncCompleted -= onSyncComplete;
            this.loadFeatures();
        }

        /// <summary>
        /// The statistics view model is created and loaded for the active server before the dialog
        /// opens. Both references are dropped after the dialog closes, and then a full forced
        /// collection runs.
        /// </summary>
        private void displayFloatingLicenses()
        {
            this.m_floatingLicensesWindow = new FloatingLicenseStatisticsWindow();
            m_floatingLicenseStatisticsViewModel = new FloatingLicenseStatisticsViewModel();
            // The window binds to this view model. It reaches the statistics through the
            // FloatingLicenseStatisticsViewModel property, which is assigned on the next line,
            // before ShowDialog.
            this.m_floatingLicensesWindow.DataContext = this;
            m_floatingLicenseStatisticsViewModel.LoadFloatingLicenses(this.ActiveLicenseServer);
            this.m_floatingLicensesWindow.ShowDialog();
            this.m_floatingLicensesWindow = null;
            m_floatingLicenseStatisticsViewModel = null;
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Read-only. It is non-null only while the floating license window is open.
        /// </summary>
        public FloatingLicenseStatisticsViewModel FloatingLicenseStatisticsViewModel
        {
            get
            {
                return m_floatingLicenseStatisticsViewModel;
            }
        }

        public FeatureListViewModel FeatureListViewModel
        {
            get
            {
                return _featureListViewModel;
            }
            set
            {
                this._featureListViewModel = value;
                OnPropertyChanged("FeatureListViewModel");
            }
        }

        public LicenseServerListViewModel LicenseServerListViewModel
        {
            get
            {
                return _licenseServerListViewModel;
            }
            set
            {
                this._licenseServerListViewModel = value;
                OnPropertyChanged("LicenseServerListViewModel");
            }
        }

        /// <summary>
        /// Unlike the other view model properties, this setter raises no change notification; the
        /// same is true for ActivationHelpViewModel.
        /// </summary>
        public MigrationViewModel MigrationViewModel
        {
            get
            {
                return _migrationViewModel;
            }
            set
            {
                this._migrationViewModel = value;
            }
        }

        public ActivationWindowHelpViewModel ActivationHelpViewModel
        {
            get
            {
                return _activationHelpViewModel;
            }
            set
            {
                this._activationHelpViewModel = value;
            }
        }

        /// <summary>
        /// Attached by BeginLoadServer. It sets the active server, which starts that server's
        /// worker, tells the sync view model the host name, asks for authentication when no user is
        /// logged in, and reloads the features.
        /// </summary>
        private void LicenseServerListViewModel_ServerSelectionChanged(LicenseServerViewModel in_server)
        {
            ActiveLicenseServer = in_server;
            m_syncViewModel.ActiveServerName = in_server.Host;

            if (m_currentUser == null)
            {
                // The user did not authenticate; notify view that it's time to show the user authentification window
                LicenseManagerViewModel.Messenger.NotifyColleagues("ShouldShowUserAuthentificationWindow");
            }

            this.loadFeatures();
        }

        /// <summary>
        /// Runs the feature list's reload command with the current ActiveLicenseServer. It is
        /// called on server selection, after a sync finishes, and by the "LoadFeatures" message.
        /// </summary>
        private void loadFeatures()
        {
            FeatureListViewModel.ReloadCommand.Execute(ActiveLicenseServer);
        }

        #region ICanClose Members
        /// <summary>
        /// Only a running sync blocks closing; feature loading alone does not.
        /// </summary>
        bool ICanClose.CanClose
        {
            get
            {
                return !OperationsInProgress.HasFlag(LongRunningOperations.Sync);
            }
        }
        #endregion

        /// <summary>
        /// Every change raises the notification, posts the "AreNotOperationsInProgress" message and
        /// asks the command manager to requery, so buttons update as soon as a flag changes.
        /// </summary>
        public LongRunningOperations OperationsInProgress
        {
            get
            {
                return m_longRunningOperations;
            }
            set
            {
                m_longRunningOperations = value;
                OnPropertyChanged("OperationsInProgress");
                Messenger.NotifyColleagues("AreNotOperationsInProgress", areNotOperationsInProgress());

                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// True only when no flag at all is set.
        /// </summary>
        private bool areNotOperationsInProgress()
        {
            return m_longRunningOperations == LongRunningOperations.None ? true : false;
        }

        /// <summary>
        /// Flags combine. Example: loading and syncing at once gives 0x1 | 0x2 = 3. Clearing Sync
        /// then leaves 1, so the commands stay disabled until loading finishes too.
        /// </summary>
        [Flags]
        public enum LongRunningOperations
        {
            None = 0x0,
            FeaturesLoading = 0x1,
            Sync = 0x2
        }

        public string OperationText
        {
            get
            {
                return m_operationText;
            }
            set
            {
                m_operationText = value;
                OnPropertyChanged("OperationText");
            }
        }

        public bool LicenseServerConnectable
        {
            get
            {
                return m_licenseServerConnectable;
            }
            set
            {
                m_licenseServerConnectable = value;
                OnPropertyChanged("LicenseServerConnectable");
            }
        }

        /// <summary>
        /// Gates the commands that talk to the selected server: the server must be reachable, and
        /// no long operation may be running.
        /// </summary>
        private bool canExecuteCommand()
        {
            return LicenseServerConnectable && areNotOperationsInProgress();
        }

        private bool canExecuteDiagCommand()
        {
            return areNotOperationsInProgress();
        }

        /// <summary>
        /// Uses the same rule as the other server commands; which licenses are checked matters only
        /// to DeactivationButtonEnabled.
        /// </summary>
        private bool canDeactivateLicense()
        {
            return canExecuteCommand();
        }

        /// <summary>
        /// Builds the child view models, hooks the login manager events, creates the commands and
        /// registers the message listeners. Server selection is not handled until BeginLoadServer
        /// attaches its handler.
        /// </summary>
        public LicenseManagerViewModel()
        {
            LicenseServerRepository licenseServerRepository = new LicenseServerRepository();

            // canExecuteCommand is passed to the server list, so its own commands follow the same
            // connectivity and operation gate.
            LicenseServerListViewModel = new LicenseServerListViewModel(licenseServerRepository, canExecuteCommand);
            FeatureListViewModel = new FeatureListViewModel();

            MigrationViewModel = new MigrationViewModel();

            String dontDisplayActivationHelp;
            // The stored "hide activation help" setting is read once here and handed to the help
            // view model, which decides whether activation shows the help window.
            AppSettingsHelper.ReadAppSetting(ActivationWindowHelpViewModel.HideActivationHelpAppSettingKey, out dontDisplayActivationHelp);

            ActivationHelpViewModel = new ActivationWindowHelpViewModel(dontDisplayActivationHelp);

            m_syncViewModel = new SyncViewModel();

            m_iluLoginAppInfo = new ApplicationInfo(AppInfo.AppName, new Version(AppInfo.AppVersion));

            // These handlers on the shared login manager keep the caption, the user and the
            // offline state in step with logins made anywhere in the application.
            GuiLoginManager.Instance.LoggedIn += OnLoggedIn;
            GuiLoginManager.Instance.LoggedOut += OnLoggedOut;
            GuiLoginManager.Instance.OnlineModeEnabled += OnOnlineModeEnabled;
            GuiLoginManager.Instance.OfflineModeEnabled += OnOfflineModeEnabled;

            setupCommands();
            registerMessageListeners();
        }

        /// <summary>
        /// Attaches the selection handler, then assigns SelectedServer to itself. This runs the
        /// list's setter again after the handler is attached, so a selection made earlier can still
        /// reach LicenseServerListViewModel_ServerSelectionChanged. When the server is down, this
        /// step is skipped.
        /// </summary>
        public void BeginLoadServer(bool isServerUp = true)
        {
            LicenseServerListViewModel.ServerSelectionChanged += LicenseServerListViewModel_ServerSelectionChanged;

            if (isServerUp)
            {
                LicenseServerListViewModel.SelectedServer = LicenseServerListViewModel.SelectedServer;
            }
        }

        /// <summary>
        /// Entry point. An unmigrated host gets the migration window, and its closing later starts
        /// the manager; otherwise the manager starts directly.
        /// </summary>
        public void StartILU()
        {
            if (!MigrationViewModel.IsHostMigrated())
            {
                //show migration window
                showMigrationWindow(false);
            }
            else
            {
                StartManagerWindow();
            }
        }
        /// <summary>
        /// Shows the migration report first if one is pending, makes sure a server list exists,
        /// loads localhost into it and shows the manager window.
        /// </summary>
        public void StartManagerWindow()
        {            
            if ((!(MigrationViewModel is null)) && MigrationViewModel.ShowMigrationReport())
            {
                //show migration report
                showMigrationReportWindow();
            }

            if (LicenseServerListViewModel == null)
            {
                LicenseServerRepository licenseServerRepository = new LicenseServerRepository();
                LicenseServerListViewModel = new LicenseServerListViewModel(licenseServerRepository, canExecuteCommand);
            }
                        
            LicenseServerListViewModel.LoadLocalhost();

            // The manager window is built only on the first call. Later calls reuse the same show
            // and close actions, and the migration closing handler checks ShowManagerWindowAction
            // to avoid starting a second manager.
            if (ShowManagerWindowAction == null)
            {
                ManagerWindow managerWindow = new ManagerWindow();
                managerWindow.DataContext = this;

                // Both actions capture the local managerWindow, so they always act on the window
                // created in this call.
                ShowManagerWindowAction = () =>
                {
                    if (managerWindow != null)
                    {
                        managerWindow.Show();
                    }
                };

                CloseManagerWindowAction = () =>
                {
                    if (managerWindow != null)
                    {
                        managerWindow.Close();
                    }
                };
            }

            ShowManagerWindowAction();
        }

        public void StartMigrationHelp()
        {
            showMigrationWindow(true);
        }

        public void StartMigrationReport()
        {
            showMigrationReportWindow();
        }

        /// <summary>
        /// The server-facing commands use canExecuteCommand, diagnostics uses only the no-operation
        /// check, and the login commands have no CanExecute rule.
        /// </summary>
        private void setupCommands()
        {
            this.ActivateLicense = new RelayCommand((param) => this.executeActivateLicenseCommand(),
                                                    (param) => this.canExecuteCommand());

            this.DeactivateLicense = new RelayCommand((param) => this.executeDeactivateLicenseCommand(),
                                                      (param) => this.canDeactivateLicense());

            this.SyncLicenseServer = new RelayCommand((param) => this.executeSyncLicenseServerCommand(),
                                                      (param) => this.canExecuteCommand());

            this.OfflineActivation = new RelayCommand((param) =>this.showOfflineRequestWindow("Import License File"),
                                                      (param) => this.canExecuteCommand());

            this.Diagnostics = new RelayCommand((param) => this.executeDiagnosticsCommand(),
                                                (param) => this.canExecuteDiagCommand());

            // Switches the login manager to online mode before logging in, so a login started from
            // offline mode goes online first.
            Login = new RelayCommand((param) =>
            {
                GuiLoginManager.Instance.GoOnline();
                PerformLogin();
            });

            Logout = new RelayCommand((param) => OnLogoutCommand());

            ChangePassword = new RelayCommand((param) => OnChangePassword());
        }

        /// <summary>
        /// Maps message names to actions. Open messages show modal windows; Close messages close
        /// them only when their field is set; the loading messages set and clear
        /// OperationsInProgress flags.
        /// </summary>
        private void registerMessageListeners()
        {
            // The payload is unboxed as bool, so the sender must post a boolean.
            Messenger.Register<object>("LicenseServerConnectable", (i_param) => LicenseServerConnectable = (bool)i_param);

            Messenger.Register("CloseActivateLicenseWindow", () =>
            {
                if (m_activateLicenseWindow != null)
                {
                    m_activateLicenseWindow.Close();
                }
            });

            Messenger.Register("CloseDeactivateLicenseWindow", () =>
            {
                if (m_deactivateLicenseWindow != null)
                {
                    m_deactivateLicenseWindow.Close();
                }
            });

            Messenger.Register("CloseOfflineActivationWindow", () =>
            {
                if (m_offlineActivationWindow != null)
                {
                    m_offlineActivationWindow.Close();
                }
            });

            // A non-string payload turns into null here, and showConfirmationCodeWindow then shows
            // an empty code.
            Messenger.Register<object>("OpenConfirmationCodeWindow", (i_param) =>
            {
                showConfirmationCodeWindow(i_param as string);
            });
            Messenger.Register("CloseConfirmationCodeWindow", () =>
            {
                if (m_confirmationCodeWindow != null)
                {
                    m_confirmationCodeWindow.Close();
                }
            });
            Messenger.Register("OpenFloatingLicenseStatisticsWindow", displayFloatingLicenses);
            Messenger.Register("CloseFloatingLicenseStatisticsWindow", () =>
            {
                if (m_floatingLicensesWindow != null)
                {
                    m_floatingLicensesWindow.Close();
                }
            });
            // Resets the waiting text and adds the FeaturesLoading flag; "FinishedLoadingFeatures"
            // removes only that flag and leaves any running sync flagged.
            Messenger.Register("StartedLoadingFeatures", () =>
                                                            {
                                                                OperationText = DefaultOperationText;
                                                                OperationsInProgress |= LongRunningOperations.FeaturesLoading;
                                                            });
            Messenger.Register("FinishedLoadingFeatures", () => OperationsInProgress &= ~LongRunningOperations.FeaturesLoading);
            Messenger.Register("LoadFeatures", loadFeatures);
            Messenger.Register("CloseErrorWindow", () =>
            {
                if (m_errorWindow != null)
                {
                    m_errorWindow.Close();
                }
            });
            Messenger.Register<object>("ShowErrorWindow", (i_param) =>
            {
                showErrorWindow(i_param);
            });
            Messenger.Register<string>("ShowOfflineRequestWindow", (i_param) =>
            {
                showOfflineRequestWindow(i_param);
            });
            Messenger.Register("CloseOfflineRequestWindow", () =>
            {
                if (m_offlineRequestWindow != null)
                {
                    m_offlineRequestWindow.Close();
                }
            });

            // The button is enabled when at least one license is checked and the first checked
            // license's ActivationCode is not the empty string. A null code passes this test.
            Messenger.Register("LicensesCheckedStateChanged", () =>
                {
                    this.DeactivationButtonEnabled = (this.FeatureListViewModel.GetCheckedLicensesList().Count > 0)
                        && (this.FeatureListViewModel.GetCheckedLicensesList()[0].ActivationCode != "");
                });

            Messenger.Register<bool>("ShowActivationHelpWindow", (i_param) =>
            {
                showActivationHelpWindow(i_param);
            });

            Messenger.Register("CloseActivationHelpWindow", () =>
            {
                if (m_activationHelpWindow != null)
                {
                    m_activationHelpWindow.Close();
                }
            });

            // Saves the hide setting, then replaces the help view model so the new value takes
            // effect without a restart. Windows that are already open keep the old instance.
            Messenger.Register("DisableActivationHelpMessage", () =>
            {
                AppSettingsHelper.WriteAppSetting(ActivationWindowHelpViewModel.HideActivationHelpAppSettingKey, ActivationWindowHelpViewModel.HideActivationHelpEnabled);
                ActivationHelpViewModel = new ActivationWindowHelpViewModel(ActivationWindowHelpViewModel.HideActivationHelpEnabled);
            });

            Messenger.Register<object[]>("ShowReceiptWindow", (i_param) =>
            {
                showReceiptFileWindow(i_param);
            });

            Messenger.Register("CloseReceiptWindow", () =>
            {
                if (m_receiptFileWindow != null)
                {
                    m_receiptFileWindow.Close();
                }
            });

            // Queries the selected server again and restarts login only if that server needs
            // authentication and no user is logged in.
            Messenger.Register("ShouldShowUserAuthentificationWindow", () =>
            {
                if (IsAuthRequired(LicenseServerListViewModel.SelectedServer.LicenseServer.Host) == true && m_currentUser == null)
                {
                    // User possibly closed AuthWindow by pressing on "X". Re-open window so that he can authentificate.
                    PerformLogin();
                }
            });

        }

        private void showMigrationCompleted()
        {
            m_migrationProgressWindow.Close();
            m_migrationWindow.Close();
        }

        /// <summary>
        /// The payload is read as an OperationResult; the error dialog shows its operation, message
        /// and suggestions.
        /// </summary>
        private void showErrorWindow(object param)
        {
            OperationResult resParam = param as OperationResult;
            this.m_errorWindow = new ErrorWindow();
            this.m_errorWindow.DataContext = new ErrorViewModel(resParam.Operation, resParam.FormattedError.Message, resParam.FormattedError.Suggestions);
            this.m_errorWindow.ShowDialog();
            this.m_errorWindow = null;
        }

        /// <summary>
        /// The caption passed in names the failed action. The dialog gets the selected server's
        /// host and HostId as they are when it opens.
        /// </summary>
        private void showOfflineRequestWindow(string i_param)
        {
            this.m_offlineRequestWindow = new OfflineRequestWindow();
            string selectedLicenseServerHost = LicenseServerListViewModel.SelectedServer.LicenseServer.Host;
            string hostId = LicenseServerListViewModel.SelectedServer.LicenseServer.HostId;
            this.m_offlineRequestWindow.DataContext = new OfflineRequestWindowModel(selectedLicenseServerHost,
                                                                                        hostId,
                                                                                        i_param);
            this.m_offlineRequestWindow.ShowDialog();
            this.m_offlineRequestWindow = null;
        }

        /// <summary>
        /// The payload must hold a string at index 0 and a second value at index 1, which is passed
        /// to the view model unchanged.
        /// </summary>
        private void showReceiptFileWindow(object[] i_param)
        {
            this.m_receiptFileWindow = new ReceiptFileWindow();
            string selectedLicenseServerHost = LicenseServerListViewModel.SelectedServer.LicenseServer.Host;
            string hostId = LicenseServerListViewModel.SelectedServer.LicenseServer.HostId;
            this.m_receiptFileWindow.DataContext = new ReceiptFileWindowViewModel(selectedLicenseServerHost, hostId,
                                                                                    (string)i_param[0],
                                                                                    i_param[1]);
            this.m_receiptFileWindow.ShowDialog();
            this.m_receiptFileWindow = null;
        }

        /// <summary>
        /// A null code is replaced with an empty string before the view model is built.
        /// </summary>
        private void showConfirmationCodeWindow(string i_confirmationCode)
        {
            if (i_confirmationCode == null)
            {
                i_confirmationCode = string.Empty;
            }

            this.m_confirmationCodeWindow = new ConfirmationCodeWindow();
            this.m_confirmationCodeWindow.DataContext = new ConfirmationCodeViewModel(i_confirmationCode);
            this.m_confirmationCodeWindow.ShowDialog();
            this.m_confirmationCodeWindow = null;
        }

        /// <summary>
        /// Opens the migration window without blocking and requests the offline migration data.
        /// showMigrationHelp selects which closing handler is added.
        /// </summary>
        private void showMigrationWindow(bool showMigrationHelp)       
        {
            // The migration window and its actions are created once and reused for help and for
            // the startup flow, until the window closes.
            if (m_migrationWindow == null)
            {
                m_migrationWindow = new MigrationWindow();
                // Clearing the field on Closed makes the next call build a fresh window and a
                // fresh set of actions.
                m_migrationWindow.Closed += delegate { m_migrationWindow = null; };

                // These actions read the window fields when they are invoked, not when they are
                // created, so they act on whichever window those fields hold at that moment.
                MigrationViewModel.ShowMigrationWindowAction = () => { m_migrationWindow.Show(); };
                MigrationViewModel.HideMigrationWindowAction = () => { m_migrationWindow.Hide(); };
                MigrationViewModel.CloseMigrationWindowAction = () => { m_migrationWindow.Close();  };
                MigrationViewModel.ShowMigrationProgressWindowAction = () => {
                    showMigrationProgressWindow();                
                };
                MigrationViewModel.CloseMigrationProgressWindowAction = () => { m_migrationProgressWindow.Close();  };
                MigrationViewModel.HideMigrationProgressWindowAction = () => { m_migrationProgressWindow.Hide();  };

                m_migrationWindow.DataContext = MigrationViewModel;            
            }

            if (showMigrationHelp == false)
            {
                // A new Closing handler is added on every non-help call; the manager starts only
                // from the first one that runs.
                m_migrationWindow.Closing += delegate (object sender, System.ComponentModel.CancelEventArgs e)
                {
                    if (m_migrationProgressWindow != null)
                    {
                        m_migrationProgressWindow.Close();
                        m_migrationProgressWindow = null;
                    }

                    // A successful migration started the manager already, from the progress
                    // window's closing.
                    if (ShowManagerWindowAction == null)
                    {
                        StartManagerWindow();
                    }
                };
            }
            else
            {
                // With -migrationHelp the program ends with the migration window, unless a
                // migration started the manager: a progress window left hidden by a failed
                // migration is closed too, and starts nothing.
                m_migrationWindow.Closing += delegate (object sender, System.ComponentModel.CancelEventArgs e)
                {
                    if (m_migrationProgressWindow != null)
                    {
                        m_migrationProgressWindow.Close();
                    }
                };
            }

            // Show does not block, so GetOfflineMigrationData runs while the window is already
            // visible.
            m_migrationWindow.Show();
            MigrationViewModel.GetOfflineMigrationData();
        }

        /// <summary>
        /// Reuses a hidden progress window if one exists. ShowDialog blocks the caller, which is
        /// the view model's show action, until the window closes.
        /// </summary>
        private void showMigrationProgressWindow()
        {
            if (m_migrationProgressWindow == null)
            {
                m_migrationProgressWindow = new MigrationProgressWindow();
                m_migrationProgressWindow.DataContext = MigrationViewModel;
                // Dropping the reference on Closed means the next migration builds a new progress
                // window.
                m_migrationProgressWindow.Closed += delegate { m_migrationProgressWindow = null; };
                m_migrationProgressWindow.Closing += delegate (object sender, System.ComponentModel.CancelEventArgs e)
                {
                    // Closing is refused while migration runs; after a successful migration the
                    // manager window starts, report first. A user who cancels the migration gets
                    // the manager from the migration window's closing, except with -migrationHelp.
                    e.Cancel = MigrationViewModel.MigrationRunning;

                    if (e.Cancel == false && MigrationViewModel.ShowMigrationReport())
                    {
                        StartManagerWindow();
                    }
                };

            }
            
            m_migrationProgressWindow.ShowDialog();
        }

        /// <summary>
        /// The report text is generated before the modal window opens. Closing the window notifies
        /// the view model through MigrationReportClosing.
        /// </summary>
        private void showMigrationReportWindow()
        {
            m_migrationReportWindow = new MigrationReportWindow();
            m_migrationReportWindow.DataContext = MigrationViewModel;
            m_migrationReportWindow.Closing+= delegate (object sender, System.ComponentModel.CancelEventArgs e)
            {
                MigrationViewModel.MigrationReportClosing();                
            };

            MigrationViewModel.GenerateMigrationReportText();
            m_migrationReportWindow.ShowDialog();
            m_migrationReportWindow = null;
        }
        
        /// <summary>
        /// The activation flow shows the window in its default mode, and the
        /// "ShowActivationHelpWindow" message passes true to open it in user-triggered mode.
        /// </summary>
        private void showActivationHelpWindow(bool userTriggered= false)
        {
            m_activationHelpWindow = new ActivationHelpWindow();
            m_activationHelpWindow.DataContext = ActivationHelpViewModel;
            if (!userTriggered)
            {
                ActivationHelpViewModel.DisableUserTriggeredMode();
            } else
            {
                ActivationHelpViewModel.EnableUserTriggeredMode();
            }
            
            m_activationHelpWindow.ShowDialog();
            m_activationHelpWindow =null;
        }

        /// <summary>
        /// Resolves the host and this machine's own name. The host counts as local when any of its
        /// addresses is loopback or equals one of this machine's addresses.
        /// </summary>
        private static bool isLocalIpAddress(string host)
        {
            if (string.IsNullOrEmpty(host))
            {
                return false;
            }

            try
            {
                // Any resolution error is swallowed by the catch below, so a host that cannot be
                // resolved is reported as not local.
                System.Net.IPAddress[] hostIPs = System.Net.Dns.GetHostAddresses(host);
                System.Net.IPAddress[] localIPs = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());

                foreach (System.Net.IPAddress hostIP in hostIPs)
                {
                    // is localhost
                    if (System.Net.IPAddress.IsLoopback(hostIP))
                    {
                        return true;
                    }
                    // is local address
                    foreach (System.Net.IPAddress localIP in localIPs)
                    {
                        if (hostIP.Equals(localIP))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached for an empty host, for failed lookups and when no address matches.
            return false;
        }
    }
}
