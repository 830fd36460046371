namespace Ixlevik.LMnext.ILU
{
    /// <summary>
    /// Interaction logic for MigrationProgressWindow.xaml
    /// </summary>
    public partial class MigrationProgressWindow
    {
        /// <summary>
        /// Shown modally while the migration runs; the manager refuses its closing until then.
        /// </summary>
        public MigrationProgressWindow()
        {
            InitializeComponent();
        }
    }
}
