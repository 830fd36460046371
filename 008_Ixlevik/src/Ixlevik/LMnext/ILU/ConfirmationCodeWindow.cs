namespace Ixlevik.LMnext.ILU
{
    /// <summary>
    /// Interaction logic for ConfirmationCodeWindow.xaml
    /// </summary>
    public partial class ConfirmationCodeWindow
    {
        /// <summary>
        /// The code is read-only text so that it can be selected and copied.
        /// </summary>
        public ConfirmationCodeWindow()
        {
            InitializeComponent();
        }
    }
}
