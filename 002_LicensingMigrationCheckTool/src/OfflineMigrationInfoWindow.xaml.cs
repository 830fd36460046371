/*
 * Shows the offline migration notice and records the user's choice in ReturnValue, which App reads
 * after ShowDialog returns. Setting DataContext to itself lets the XAML bind its text to
 * MigrationIntro.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LicensingMigrationCheckTool
{
    /// <summary>
    /// Interaction logic for OfflineMigrationInfoWindow.xaml
    /// </summary>
    public partial class OfflineMigrationInfoWindow : Window, INotifyPropertyChanged
    {
		/// <summary>
		/// Starts at 0, so closing the window any way other than Cancel counts as Continue.
		/// </summary>
		public int ReturnValue = 0;
		public string MigrationIntro
		{
			get { return "Please read careful the below instructions.\n\n" +
						"This version of Ixlevik software is using Ixlevik’s next generation licensing platform. As a result, Ixlevik Registration Utility (IRU) is now  Ixlevik Licensing Utility (ILU).\n\n" +
						"It seems that this machine doesn't have Internet connectivity or our license web server is not reachable. For this reason, the automatic migration of your licenses to our new licensing system cannot be performed and you will need to offline migrate your license server.\n" +
						"You will be guided at the end of the installation on the steps required to perform the offline migration";
			}
		}

		public OfflineMigrationInfoWindow()
        {
            InitializeComponent();

			DataContext = this;
		}

		private void RaisePropertyChanged(string propName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void Continue_Click(object sender, RoutedEventArgs e)
        {
            ReturnValue = 0;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // App turns 1 into exit code 3 and 0 into exit code 1.
            ReturnValue = 1;
            Close();
        }
    }
}
