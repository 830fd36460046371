using System;
using System.ComponentModel;

namespace Ixlevik.LMnext.GUI
{
    /// <summary>
    /// Base of every view model: property change notification and the one messenger that all
    /// view models and windows share.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private static readonly Messenger s_messenger = new Messenger();

        public static Messenger Messenger
        {
            get { return s_messenger; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Runs work off the UI thread; done runs back on the thread that called this (the UI
        /// thread), so it may open windows and send messages.
        /// </summary>
        protected static void RunInBackground<T>(Func<T> work, Action<T> done)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) => e.Result = work();
            worker.RunWorkerCompleted += (s, e) => done((T)e.Result);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// A command that only sends the named message, e.g. the close buttons of dialogs.
        /// </summary>
        protected static RelayCommand MessageCommand(string message)
        {
            return new RelayCommand((param) => Messenger.NotifyColleagues(message));
        }
    }
}
