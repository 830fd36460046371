/*
 * Holds the floating licences reported by one server and loads them on request.
 * LoadFloatingLicenses sets IsLoading, hands the server query to RunInBackground and, in the
 * completion delegate, clears IsLoading and either sends ShowErrorWindow with the failed result or
 * adds each returned licence to FloatingLicenses; CloseCommand sends
 * CloseFloatingLicenseStatisticsWindow.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixlevik.LMnext.Interfaces;

namespace Ixlevik.LMnext.GUI.ViewModel
{
    /// <summary>
    /// Use of the floating licences of one server.
    /// </summary>
    public class FloatingLicenseStatisticsViewModel : ViewModelBase
    {
        private bool m_isLoading;

        public FloatingLicenseStatisticsViewModel()
        {
            FloatingLicenses = new ObservableCollection<LicenseInfo>();
            CloseCommand = MessageCommand("CloseFloatingLicenseStatisticsWindow");
        }

        public ObservableCollection<LicenseInfo> FloatingLicenses { get; private set; }

        public RelayCommand CloseCommand { get; private set; }

        public bool IsLoading
        {
            get
            {
                return m_isLoading;
            }
            set
            {
                m_isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Loads in the background; a failure shows the error window. A null server loads nothing.
        /// </summary>
        public void LoadFloatingLicenses(LicenseServerViewModel server)
        {
            if (server == null)
            {
                return;
            }

            string host = server.Host;
            IsLoading = true;
            RunInBackground(() => ClientProxy.Instance.GetFloatingLicenseStatistics(host), (result) =>
            {
                // Cleared before the status check, so the flag drops on failure as well as on
                // success.
                IsLoading = false;
                if (!result.Status)
                {
                    Messenger.NotifyColleagues("ShowErrorWindow", result);
                    return;
                }
                // A successful result whose data is not a List of LicenseInfo, null included, adds
                // nothing and shows no error.
                if (result.Data is List<LicenseInfo>)
                {
                    foreach (LicenseInfo license in (List<LicenseInfo>)result.Data)
                    {
                        FloatingLicenses.Add(license);
                    }
                }
            });
        }
    }
}
