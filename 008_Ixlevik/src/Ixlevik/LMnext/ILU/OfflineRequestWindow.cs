/*
 * Window code-behind that forwards a mouse press on the response-file box to its data context's
 * import.
 */
namespace Ixlevik.LMnext.ILU
{
    using System.Windows.Input;
    using Ixlevik.LMnext.GUI.ViewModel;

    /// <summary>
    /// Interaction logic for the Offline Request window
    /// </summary>
    public partial class OfflineRequestWindow
    {
        public OfflineRequestWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Requires DataContext to be an OfflineRequestWindowModel; the cast fails otherwise.
        /// </summary>
        private void ResponseFilePathTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((OfflineRequestWindowModel)DataContext).ImportOfflineResponse();
        }
    }
}
