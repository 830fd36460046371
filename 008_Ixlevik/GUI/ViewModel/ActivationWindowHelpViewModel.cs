using System;
using System.Windows.Threading;

namespace Ixlevik.LMnext.GUI.ViewModel
{
    /// <summary>
    /// The help shown before activation. Shown automatically, it offers "don't show next time",
    /// saved by the manager in the app settings under HideActivationHelpAppSettingKey; opened by
    /// the user, it does not.
    /// </summary>
    public class ActivationWindowHelpViewModel : ViewModelBase
    {
        public const string HideActivationHelpAppSettingKey = "HideActivationHelp";
        public const string HideActivationHelpEnabled = "true";

        private bool m_dontShowNextTimeIsChecked;
        private bool m_dontShowNextTimeVisible = true;
        private int m_progress;

        /// <summary>
        /// hideActivationHelpSetting is the stored setting; HideActivationHelpEnabled means the
        /// user opted out.
        /// </summary>
        public ActivationWindowHelpViewModel(string hideActivationHelpSetting)
        {
            m_dontShowNextTimeIsChecked = string.Equals(hideActivationHelpSetting, HideActivationHelpEnabled, StringComparison.OrdinalIgnoreCase);
            CloseCommand = MessageCommand("CloseActivationHelpWindow");
        }

        public bool DontShowNextTimeIsChecked
        {
            get
            {
                return m_dontShowNextTimeIsChecked;
            }
            set
            {
                m_dontShowNextTimeIsChecked = value;
                OnPropertyChanged("DontShowNextTimeIsChecked");
            }
        }

        public bool DontShowNextTimeVisible
        {
            get
            {
                return m_dontShowNextTimeVisible;
            }
            set
            {
                m_dontShowNextTimeVisible = value;
                OnPropertyChanged("DontShowNextTimeVisible");
            }
        }

        /// <summary>0 to 100, advanced by StartProgress while the help is read.</summary>
        public int Progress
        {
            get
            {
                return m_progress;
            }
            set
            {
                m_progress = value;
                OnPropertyChanged("Progress");
            }
        }

        public RelayCommand CloseCommand { get; private set; }

        public void SendDisableActivationHelpMessage()
        {
            Messenger.NotifyColleagues("DisableActivationHelpMessage");
        }

        /// <summary>Runs Progress from 0 to 100 in about five seconds.</summary>
        public void StartProgress()
        {
            Progress = 0;
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            timer.Tick += (s, e) =>
            {
                Progress = Math.Min(100, Progress + 1);
                if (Progress >= 100)
                {
                    timer.Stop();
                }
            };
            timer.Start();
        }

        public void EnableUserTriggeredMode()
        {
            DontShowNextTimeVisible = false;
        }

        public void DisableUserTriggeredMode()
        {
            DontShowNextTimeVisible = true;
        }
    }
}
