using System;
using Ixlevik.LMnext.Interfaces;

namespace Ixlevik.LMnext.GUI.ViewModel
{
    /// <summary>
    /// Synchronizes the active server with the licence web server in the background.
    /// </summary>
    public class SyncViewModel : ViewModelBase
    {
        public string ActiveServerName { get; set; }

        /// <summary>
        /// Raised on the UI thread when a sync ends, whether it succeeded or not.
        /// </summary>
        public event Action<OperationResult> SyncCompleted;

        public void SyncLicenseServer(string proxyHost, bool useProxy)
        {
            string host = ActiveServerName;
            RunInBackground(() => ClientProxy.Instance.SyncLicenseServer(host, proxyHost, useProxy), (result) =>
            {
                if (SyncCompleted != null)
                {
                    SyncCompleted(result);
                }
                if (!result.Status)
                {
                    Messenger.NotifyColleagues("ShowErrorWindow", result);
                }
            });
        }
    }
}
