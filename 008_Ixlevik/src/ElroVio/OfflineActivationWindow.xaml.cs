using System.Windows;

namespace ElroVio
{
    /// <summary>
    /// Interaction logic for OfflineActivationWindow.xaml
    /// </summary>
    public partial class OfflineActivationWindow : Window
    {
        /// <summary>
        /// Plain view shell; all behaviour comes from the bound DataContext.
        /// </summary>
        public OfflineActivationWindow()
        {
            InitializeComponent();
        }
    }
}
