namespace Ixlevik.LMnext.ILU
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for MigrationReportWindow.xaml
    /// </summary>
    public partial class MigrationReportWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MigrationReportWindow"/> class.
        /// </summary>
        public MigrationReportWindow()
        {
            // The report text is shown in the ReadOnlyTextBox defined in XAML.
            this.InitializeComponent();
        }

        /// <summary>
        /// Bound from XAML; unchecking a box has no effect on the report.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {

        }
    }
}
