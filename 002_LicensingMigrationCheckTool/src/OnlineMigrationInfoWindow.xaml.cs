/*
 * Shows the online migration notice with a 15-second countdown, then closes itself. A
 * BackgroundWorker started in the constructor updates SecsToClose once a second. The setter raises
 * PropertyChanged so the bound text refreshes, and the completion handler closes the window; the
 * OK button closes it early.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace LicensingMigrationCheckTool
{
    /// <summary>
    /// Interaction logic for OnlineMigrationInfoWindow.xaml
    /// </summary>
    public partial class OnlineMigrationInfoWindow : Window, INotifyPropertyChanged
    {
        public string MigrationIntro
        {
            get
            {
				return "This version of software Ixlevik software is using Ixlevik’s next generation licensing platform. " +
						"As a result, Ixlevik Registration Utility (IRU) is now  Ixlevik Licensing Utility (ILU). " +
						"At the end of the installation process, an automatic migration of your licenses to our new licensing system will be performed";
            }
        }

        public string SecsToClose
        {
            get { return _secsToClose; }
            set
            {
                _secsToClose = value;
                RaisePropertyChanged("SecsToClose");
            }
        }

		/// <summary>
		/// Shown until the worker's first update; the worker then counts 15 down to 1, so the last
		/// text is "1 seconds".
		/// </summary>
		private string _secsToClose = "15 seconds";

		public OnlineMigrationInfoWindow()
        {
            InitializeComponent();

            DataContext = this;

			BackgroundWorker workerThread = new BackgroundWorker();
            workerThread.DoWork += bw_DoWork;
            workerThread.RunWorkerCompleted += bw_RunWorkerCompleted;
            workerThread.RunWorkerAsync();
        }

        public void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Fifteen one-second sleeps keep the dialog open about 15 seconds, and App's
            // ShowDialog call blocks until it closes.
            for (int i = 15; i >= 1; i--)
            {
                SecsToClose = i.ToString() + " seconds";
                Thread.Sleep(1000);
            }
        }

        public void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Close();
        }

        private void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
