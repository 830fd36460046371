using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ixlevik.LMnext.Interfaces;

namespace Ixlevik.LMnext.GUI.ViewModel
{
    /// <summary>
    /// One licence line of the feature list; checking it marks it for deactivation.
    /// </summary>
    public class LicenseInfoGui : ViewModelBase
    {
        private bool m_isChecked;
        private int m_deactivationQty;

        public string Description { get; set; }
        public string ActivationCode { get; set; }
        public int InstalledQty { get; set; }

        public int DeactivationQty
        {
            get
            {
                return m_deactivationQty;
            }
            set
            {
                m_deactivationQty = value;
                OnPropertyChanged("DeactivationQty");
            }
        }

        public bool IsChecked
        {
            get
            {
                return m_isChecked;
            }
            set
            {
                m_isChecked = value;
                OnPropertyChanged("IsChecked");
                Messenger.NotifyColleagues("LicensesCheckedStateChanged");
            }
        }
    }

    /// <summary>
    /// The licences installed on the active server. ReloadCommand takes the server
    /// (a LicenseServerViewModel) and loads its licences in the background.
    /// </summary>
    public class FeatureListViewModel : ViewModelBase
    {
        public FeatureListViewModel()
        {
            Licenses = new ObservableCollection<LicenseInfoGui>();
            ReloadCommand = new RelayCommand((param) => reload(param as LicenseServerViewModel));
            ShowFloatingLicenseStatistics = MessageCommand("OpenFloatingLicenseStatisticsWindow");
        }

        public ObservableCollection<LicenseInfoGui> Licenses { get; private set; }

        public RelayCommand ReloadCommand { get; private set; }

        public RelayCommand ShowFloatingLicenseStatistics { get; private set; }

        public List<LicenseInfoGui> GetCheckedLicensesList()
        {
            return Licenses.Where((l) => l.IsChecked).ToList();
        }

        /// <summary>
        /// Sends StartedLoadingFeatures, then when the server has answered
        /// LicenseServerConnectable (true when it answered with the licences) and
        /// FinishedLoadingFeatures. A null server loads nothing.
        /// </summary>
        private void reload(LicenseServerViewModel server)
        {
            if (server == null)
            {
                return;
            }

            string host = server.Host;
            Messenger.NotifyColleagues("StartedLoadingFeatures");
            RunInBackground(() => ClientProxy.Instance.GetLicenses(host), (result) =>
            {
                Licenses.Clear();
                if (result.Status && result.Data is List<LicenseInfo>)
                {
                    foreach (LicenseInfo license in (List<LicenseInfo>)result.Data)
                    {
                        Licenses.Add(new LicenseInfoGui
                        {
                            Description = license.Description,
                            ActivationCode = license.ActivationCode,
                            InstalledQty = license.Quantity,
                            DeactivationQty = license.Quantity
                        });
                    }
                }
                // The old checked lines are gone.
                Messenger.NotifyColleagues("LicensesCheckedStateChanged");
                Messenger.NotifyColleagues("LicenseServerConnectable", result.Status);
                Messenger.NotifyColleagues("FinishedLoadingFeatures");
            });
        }
    }
}
