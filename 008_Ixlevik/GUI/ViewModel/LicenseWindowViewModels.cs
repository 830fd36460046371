/*
 * Dialog view models for activating and deactivating licences on a server. Each command handler
 * copies its inputs, sets IsBusy, runs the ClientProxy call through RunInBackground and passes the
 * result to the shared Finish, which clears IsBusy and sends the follow-up messages. While IsBusy
 * is true, CanClose is false and the command's CanExecute predicate returns false, so the dialog
 * stays open and does not offer a second operation.
 */
using System.Collections.Generic;
using System.Linq;
using Ixlevik.LMnext.Interfaces;

namespace Ixlevik.LMnext.GUI.ViewModel
{
    /// <summary>
    /// Base of the dialogs that run one operation against the server: a busy flag that shows the
    /// indicator and keeps the window open, and the messages sent when the operation ends.
    /// </summary>
    public abstract class OperationWindowViewModel : ViewModelBase, ICanClose
    {
        private bool m_isBusy;

        public bool IsBusy
        {
            get
            {
                return m_isBusy;
            }
            set
            {
                m_isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public bool CanClose
        {
            get { return !IsBusy; }
        }

        /// <summary>
        /// Failure: the error window. Success: the feature list reloads, the dialog closes with
        /// closeMessage, and a confirmation code returned by the server is shown.
        /// </summary>
        protected void Finish(OperationResult result, string closeMessage)
        {
            // Cleared first on both outcomes, so the window may close again and the commands
            // re-enable even after an error.
            IsBusy = false;
            if (!result.Status)
            {
                Messenger.NotifyColleagues("ShowErrorWindow", result);
                return;
            }

            Messenger.NotifyColleagues("LoadFeatures");
            Messenger.NotifyColleagues(closeMessage);
            // Data that is not a string, or an empty string, leaves the confirmation code window
            // unshown.
            string confirmationCode = result.Data as string;
            if (!string.IsNullOrEmpty(confirmationCode))
            {
                Messenger.NotifyColleagues("OpenConfirmationCodeWindow", confirmationCode);
            }
        }
    }

    public class ActivateLicenseWindowViewModel : OperationWindowViewModel
    {
        private readonly string m_host;
        private readonly string m_proxyHost;
        private readonly bool m_useProxy;

        public ActivateLicenseWindowViewModel(string host, string proxyHost, bool useProxy)
        {
            m_host = host;
            m_proxyHost = proxyHost;
            m_useProxy = useProxy;
            Quantity = "1";
            // Enabled only when idle and the code is not null, empty or whitespace; activate
            // relies on this when it trims ActivationCode.
            ActivateCommand = new RelayCommand((param) => activate(),
                                               (param) => !IsBusy && !string.IsNullOrWhiteSpace(ActivationCode));
            HelpCommand = new RelayCommand((param) => Messenger.NotifyColleagues("ShowActivationHelpWindow", true));
        }

        public string ActivationCode { get; set; }

        /// <summary>Text of the quantity box; the window lets only positive numbers in.</summary>
        public string Quantity { get; set; }

        public RelayCommand ActivateCommand { get; private set; }

        public RelayCommand HelpCommand { get; private set; }

        private void activate()
        {
            string code = ActivationCode.Trim();
            int quantity;
            // Text that does not parse as an int, such as an empty box or "abc", falls back to a
            // quantity of 1.
            if (!int.TryParse(Quantity, out quantity))
            {
                quantity = 1;
            }

            // Set before the background call, so the button disables and the window cannot close
            // until Finish runs.
            IsBusy = true;
            RunInBackground(() => ClientProxy.Instance.ActivateLicense(m_host, m_proxyHost, m_useProxy, code, quantity),
                            (result) => Finish(result, "CloseActivateLicenseWindow"));
        }
    }

    public class DeactivateLicenseWindowViewModel : OperationWindowViewModel
    {
        private readonly string m_host;
        private readonly string m_proxyHost;
        private readonly bool m_useProxy;

        public DeactivateLicenseWindowViewModel(string host, string proxyHost, bool useProxy, List<LicenseInfoGui> licenses)
        {
            m_host = host;
            m_proxyHost = proxyHost;
            m_useProxy = useProxy;
            Licenses = licenses;
            // Disabled while busy or when no licence was passed in.
            DeactivateCommand = new RelayCommand((param) => deactivate(),
                                                 (param) => !IsBusy && Licenses.Count > 0);
        }

        /// <summary>The checked licences; DeactivationQty may be edited per line.</summary>
        public List<LicenseInfoGui> Licenses { get; private set; }

        public RelayCommand DeactivateCommand { get; private set; }

        private void deactivate()
        {
            // The quantities are copied now, so edits to DeactivationQty after the click are not
            // sent; each line's DeactivationQty becomes the Quantity to deactivate.
            List<LicenseInfo> licenses = Licenses.Select((l) => new LicenseInfo
            {
                Description = l.Description,
                ActivationCode = l.ActivationCode,
                Quantity = l.DeactivationQty
            }).ToList();

            // As in activate, IsBusy holds the dialog open until Finish clears it.
            IsBusy = true;
            RunInBackground(() => ClientProxy.Instance.DeactivateLicense(m_host, m_proxyHost, m_useProxy, licenses),
                            (result) => Finish(result, "CloseDeactivateLicenseWindow"));
        }
    }
}
