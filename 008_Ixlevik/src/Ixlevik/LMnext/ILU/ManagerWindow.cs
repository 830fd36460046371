namespace Ixlevik.LMnext.ILU
{
    using Ixlevik.LMnext.GUI;
    using Ixlevik.LMnext.ILU.ViewModel;

    /// <summary>
    /// Interaction logic for ManagerWindow.xaml.
    /// </summary>
    public partial class ManagerWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManagerWindow"/> class.
        /// Once the content is rendered, the local license server is checked and loaded.
        /// </summary>
        public ManagerWindow()
        {
            this.InitializeComponent();
            this.Closing += (s, e) =>
            {
                var extra = DataContext as ICanClose;
                if (extra != null)
                {
                    e.Cancel = !extra.CanClose;
                }
            };
            // Handled after first render so the window is visible while the server check and login
            // run.
            this.ContentRendered += (sender, e) =>
            {
                var lvm = DataContext as LicenseManagerViewModel;
                if( lvm == null )
                {
                    return;
                }

                // When the local server does not answer, loading starts with false and no login is
                // attempted.
                if (!lvm.IsLicenseServerUp("127.0.0.1"))
                {
                    lvm.BeginLoadServer(false);
                }
                else
                {
                    // Login runs before loading so the load with true happens after authentication
                    // when the server asks for it.
                    if (lvm.IsAuthRequired("127.0.0.1"))
                    {
                        lvm.PerformLogin();
                    }

                    if (lvm != null)
                    {
                        lvm.BeginLoadServer(true);
                    }
                }
            };
        }
    }
}
