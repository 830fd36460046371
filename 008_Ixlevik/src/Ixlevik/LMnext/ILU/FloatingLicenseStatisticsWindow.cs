namespace Ixlevik.LMnext.ILU
{
    /// <summary>
    /// Interaction logic for FloatingLicenseStatisticsWindow.xaml
    /// </summary>
    public partial class FloatingLicenseStatisticsWindow
    {
        /// <summary>
        /// The data context is the manager's view model; the statistics are reached through its
        /// FloatingLicenseStatisticsViewModel property.
        /// </summary>
        public FloatingLicenseStatisticsWindow()
        {
            InitializeComponent();
        }
    }
}
