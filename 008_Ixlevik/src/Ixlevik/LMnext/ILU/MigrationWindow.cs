namespace Ixlevik.LMnext.ILU
{
    using System.Windows.Input;
    using Ixlevik.LMnext.GUI.ViewModel;

    /// <summary>
    /// Interaction logic for MigrationWindow.xaml
    /// </summary>
    public partial class MigrationWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MigrationWindow"/> class.
        /// </summary>
        public MigrationWindow()
        {
            // The file box is filled from the dialog opened by its PreviewMouseDown handler.
            InitializeComponent();
        }

        /// <summary>
        /// Any press in the file box opens the migration file dialog; the cast throws if
        /// DataContext is not a MigrationViewModel.
        /// </summary>
        private void OfflineMigrationFileTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((MigrationViewModel)DataContext).OpenOfflineMigrationFileDialog();
            return;
        }
    }
}
