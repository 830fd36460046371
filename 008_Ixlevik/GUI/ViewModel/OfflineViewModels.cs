/*
 * These view models drive the offline licence dialogs and their companion windows, and they reach
 * the rest of the GUI only through the shared Messenger. Each Close command sends its own close
 * message, and results go out as ShowErrorWindow or ShowReceiptWindow messages.
 * OfflineRequestWindowModel makes its two server calls, creating a request and importing a file,
 * through ClientProxy in the background. It sets IsBusy first, so CreateRequestCommand and
 * ImportOfflineResponse refuse to start another call while one runs. The request text travels with
 * the operation name in a message, and ReceiptFileWindowViewModel saves given content to a file
 * the user picks.
 */
using System;
using System.IO;
using Ixlevik.LMnext.Interfaces;
using Microsoft.Win32;

namespace Ixlevik.LMnext.GUI.ViewModel
{
    /// <summary>
    /// Offline form of an operation ("Activate License", "Deactivate License", "Synchronize
    /// licenses", "Import License File"): a request file is created for the licence web site, and
    /// the file that comes back (or a licence file) is imported.
    /// </summary>
    public class OfflineRequestWindowModel : OperationWindowViewModel
    {
        /// <summary>
        /// Host passed to every ClientProxy call of this window; it is set once, in the
        /// constructor.
        /// </summary>
        private readonly string m_host;
        private string m_responseFilePath;

        public OfflineRequestWindowModel(string host, string hostId, string operation)
        {
            m_host = host;
            HostId = hostId;
            Operation = operation;
            // The command is unavailable while IsBusy is true, so a second request cannot start
            // over a running one.
            CreateRequestCommand = new RelayCommand((param) => createRequest(), (param) => !IsBusy);
            CloseCommand = MessageCommand("CloseOfflineRequestWindow");
        }

        public string Operation { get; private set; }

        public string HostId { get; private set; }

        public string ResponseFilePath
        {
            get
            {
                return m_responseFilePath;
            }
            set
            {
                m_responseFilePath = value;
                // Set on the UI thread before the background import starts, so the bound view
                // shows the chosen path while the import runs.
                OnPropertyChanged("ResponseFilePath");
            }
        }

        public RelayCommand CreateRequestCommand { get; private set; }

        public RelayCommand CloseCommand { get; private set; }

        /// <summary>
        /// Lets the user pick the response or licence file, then imports it in the background.
        /// </summary>
        public void ImportOfflineResponse()
        {
            // The method is public and not guarded by a command's canExecute, so it checks IsBusy
            // itself.
            if (IsBusy)
            {
                return;
            }

            OpenFileDialog dialog = new OpenFileDialog();
            // ShowDialog returns a nullable bool, and both null and false (cancelled) end here
            // with no state changed.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            string path = dialog.FileName;
            // The lambda below runs on a worker thread, so it uses these locals rather than
            // reading the properties there.
            string operation = Operation;
            ResponseFilePath = path;
            IsBusy = true;
            // The result goes to Finish together with this window's close message.
            RunInBackground(() => ClientProxy.Instance.ImportOfflineFile(m_host, path, operation),
                            (result) => Finish(result, "CloseOfflineRequestWindow"));
        }

        /// <summary>
        /// The created request is shown in the receipt window, from where it is saved.
        /// </summary>
        private void createRequest()
        {
            // Copied into locals for the worker-thread lambda, as in ImportOfflineResponse.
            string hostId = HostId;
            string operation = Operation;
            IsBusy = true;
            RunInBackground(() => ClientProxy.Instance.CreateOfflineRequest(m_host, hostId, operation), (result) =>
            {
                // IsBusy is reset before branching, so the command becomes available again whether
                // the call failed or succeeded.
                IsBusy = false;
                if (!result.Status)
                {
                    // The whole OperationResult is sent, carrying the operation name and the
                    // FormattedError.
                    Messenger.NotifyColleagues("ShowErrorWindow", result);
                    return;
                }
                // The payload is an object array of the operation name, then the request text, and
                // a receiver must unpack it in that order.
                Messenger.NotifyColleagues("ShowReceiptWindow", new object[] { operation, result.Data });
            });
        }
    }

    /// <summary>
    /// Shows a file the server produced for the user (e.g. an offline request) and saves it.
    /// </summary>
    public class ReceiptFileWindowViewModel : ViewModelBase
    {
        public ReceiptFileWindowViewModel(string host, string hostId, string operation, object content)
        {
            Host = host;
            HostId = hostId;
            Operation = operation;
            // Convert.ToString turns a null content into an empty string, so Content is never null
            // and saving then writes an empty file.
            Content = Convert.ToString(content);
            SaveCommand = new RelayCommand((param) => save());
            CloseCommand = MessageCommand("CloseReceiptWindow");
        }

        public string Host { get; private set; }

        public string HostId { get; private set; }

        public string Operation { get; private set; }

        public string Content { get; private set; }

        public RelayCommand SaveCommand { get; private set; }

        public RelayCommand CloseCommand { get; private set; }

        private void save()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            if (dialog.ShowDialog() == true)
            {
                // File.WriteAllText replaces an existing file of that name.
                File.WriteAllText(dialog.FileName, Content);
            }
        }
    }

    /// <summary>
    /// Holds a confirmation code for display; its Close command sends CloseConfirmationCodeWindow.
    /// </summary>
    public class ConfirmationCodeViewModel : ViewModelBase
    {
        public ConfirmationCodeViewModel(string confirmationCode)
        {
            ConfirmationCode = confirmationCode;
            CloseCommand = MessageCommand("CloseConfirmationCodeWindow");
        }

        public string ConfirmationCode { get; private set; }

        public RelayCommand CloseCommand { get; private set; }
    }

    /// <summary>
    /// Takes the operation name and a FormattedError's message and suggestions as separate strings.
    /// </summary>
    public class ErrorViewModel : ViewModelBase
    {
        public ErrorViewModel(string operation, string message, string suggestions)
        {
            Operation = operation;
            Message = message;
            Suggestions = suggestions;
            CloseCommand = MessageCommand("CloseErrorWindow");
        }

        public string Operation { get; private set; }

        public string Message { get; private set; }

        public string Suggestions { get; private set; }

        public RelayCommand CloseCommand { get; private set; }
    }
}
