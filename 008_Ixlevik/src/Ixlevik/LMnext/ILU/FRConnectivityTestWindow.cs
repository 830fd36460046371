/*
 * Window code-behind that blocks closing while its public flag is set.
 */
namespace Ixlevik.LMnext.ILU
{
    /// <summary>
    /// Interaction logic for FRConnectivityTestWindow.xaml
    /// </summary>
    public partial class FRConnectivityTestWindow
    {
        public bool OperationInProgress;

        public FRConnectivityTestWindow()
        {
            InitializeComponent();
            // Flag is read at each close attempt.
            Closing += (s, e) => e.Cancel = OperationInProgress;
        }
    }
}
