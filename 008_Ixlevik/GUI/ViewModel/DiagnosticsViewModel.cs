using System;
using Ixlevik.LMnext.Interfaces;

namespace Ixlevik.LMnext.GUI.ViewModel
{
    /// <summary>
    /// The diagnostics tabs of one server. The Refresh methods are called from a worker thread by
    /// the window; each asks the server and puts its answer, or the error, in the tab's text.
    /// </summary>
    public class DiagnosticsViewModel : ViewModelBase
    {
        private bool m_isDataLoading;
        private string m_proxySettings;
        private string m_userAuth;
        private string m_cloudCentralSettings;
        private string m_statsServerSettings;

        public DiagnosticsViewModel(string host)
        {
            Host = host;
        }

        public string Host { get; private set; }

        public bool IsDataLoading
        {
            get
            {
                return m_isDataLoading;
            }
            set
            {
                m_isDataLoading = value;
                OnPropertyChanged("IsDataLoading");
            }
        }

        public string ProxySettings
        {
            get { return m_proxySettings; }
            set { m_proxySettings = value; OnPropertyChanged("ProxySettings"); }
        }

        public string UserAuth
        {
            get { return m_userAuth; }
            set { m_userAuth = value; OnPropertyChanged("UserAuth"); }
        }

        public string CloudCentralSettings
        {
            get { return m_cloudCentralSettings; }
            set { m_cloudCentralSettings = value; OnPropertyChanged("CloudCentralSettings"); }
        }

        public string StatsServerSettings
        {
            get { return m_statsServerSettings; }
            set { m_statsServerSettings = value; OnPropertyChanged("StatsServerSettings"); }
        }

        public void RefreshProxySettings()
        {
            ProxySettings = diagnose(eDiagnoseOption.ProxySettings);
        }

        public void RefreshUserAuth()
        {
            UserAuth = diagnose(eDiagnoseOption.UserAuth);
        }

        public void RefreshCloudCentralSettings()
        {
            CloudCentralSettings = diagnose(eDiagnoseOption.CloudCentral);
        }

        public void RefreshStatsServerSettings()
        {
            StatsServerSettings = diagnose(eDiagnoseOption.StatsServer);
        }

        /// <summary>
        /// Asks the manager to show the login again if the server wants a user and none is logged in.
        /// </summary>
        public void ShowAuthenticationWindow()
        {
            Messenger.NotifyColleagues("ShouldShowUserAuthentificationWindow");
        }

        private string diagnose(eDiagnoseOption option)
        {
            IsDataLoading = true;
            try
            {
                OperationResult result = ClientProxy.Instance.DiagnoseServer(Host, option);
                return result.Status ? Convert.ToString(result.Data) : result.FormattedError.Message;
            }
            finally
            {
                IsDataLoading = false;
            }
        }
    }
}
