using System;
using System.Collections.Generic;
using Ixlevik.LMnext.Interfaces;

namespace Ixlevik.LMnext.GUI.ViewModel
{
    /// <summary>
    /// One licence server as the GUI shows it; HostId is kept on the wrapped LicenseServer.
    /// </summary>
    public class LicenseServerViewModel : ViewModelBase
    {
        public LicenseServerViewModel(LicenseServer licenseServer)
        {
            LicenseServer = licenseServer;
        }

        public LicenseServer LicenseServer { get; private set; }

        public string Host
        {
            get { return LicenseServer.Host; }
        }

        public string HostId
        {
            get
            {
                return LicenseServer.HostId;
            }
            set
            {
                LicenseServer.HostId = value;
                OnPropertyChanged("HostId");
            }
        }
    }

    /// <summary>
    /// The licence servers known to the program, one entry per host.
    /// </summary>
    public class LicenseServerRepository
    {
        private readonly List<LicenseServer> m_servers = new List<LicenseServer>();

        public LicenseServer GetOrAdd(string host)
        {
            LicenseServer server = m_servers.Find((s) => string.Equals(s.Host, host, StringComparison.OrdinalIgnoreCase));
            if (server == null)
            {
                server = new LicenseServer { Host = host, HostId = string.Empty };
                m_servers.Add(server);
            }
            return server;
        }
    }

    public class LicenseServerListViewModel : ViewModelBase
    {
        private const string LOCALHOST = "127.0.0.1";
        private readonly LicenseServerRepository m_repository;
        private readonly Func<bool> m_canChangeSelection;
        private LicenseServerViewModel m_selectedServer;

        /// <summary>
        /// canChangeSelection tells whether the user may pick another server now (no operation
        /// running); a view binds to CanChangeSelection.
        /// </summary>
        public LicenseServerListViewModel(LicenseServerRepository repository, Func<bool> canChangeSelection)
        {
            m_repository = repository;
            m_canChangeSelection = canChangeSelection;
        }

        /// <summary>
        /// Raised on every assignment of a server, also when the same server is assigned again.
        /// </summary>
        public event Action<LicenseServerViewModel> ServerSelectionChanged;

        public LicenseServerViewModel SelectedServer
        {
            get
            {
                return m_selectedServer;
            }
            set
            {
                m_selectedServer = value;
                OnPropertyChanged("SelectedServer");
                if (value != null && ServerSelectionChanged != null)
                {
                    ServerSelectionChanged(value);
                }
            }
        }

        public bool CanChangeSelection
        {
            get { return m_canChangeSelection(); }
        }

        /// <summary>
        /// Puts the local server in the list and selects it when nothing is selected yet; calling it
        /// again changes nothing.
        /// </summary>
        public void LoadLocalhost()
        {
            LicenseServer localhost = m_repository.GetOrAdd(LOCALHOST);
            if (SelectedServer == null)
            {
                SelectedServer = new LicenseServerViewModel(localhost);
            }
        }
    }
}
