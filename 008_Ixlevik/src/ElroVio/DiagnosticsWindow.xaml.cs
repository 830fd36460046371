/*
 * Code-behind for a diagnostics window whose DataContext is a DiagnosticsViewModel. Switching tabs
 * starts the matching refresh (proxy settings, user authentication, cloud central or stats server
 * settings) on a background task, unless the view model reports that data is already loading.
 * Closing the window hands control back to the view model so it can show its authentication
 * window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GUI = Ixlevik.LMnext.GUI;

namespace ElroVio
{
    /// <summary>
    /// Interaction logic for DiagnosticsWindow.xaml
    /// </summary>
    public partial class DiagnosticsWindow : Window
    {
        public DiagnosticsWindow()
        {
            InitializeComponent();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so selectors nested inside a tab page
            // also raise it here. Marking it handled stops it from rising further, and the
            // e.Source check drops any event that did not come from a TabControl.
            e.Handled = true;
            TabControl tabcontrol = e.Source as TabControl;
            if (tabcontrol == null)
            {
                return;
            }

            // Only the branch for the newly selected tab runs. IsDataLoading keeps a second
            // refresh from starting while one is under way, and StartNew moves the refresh off the
            // UI thread.
            if (ProxySettingsTab.IsSelected)
            {
                GUI.ViewModel.DiagnosticsViewModel vm = (GUI.ViewModel.DiagnosticsViewModel)DataContext;
                if (vm.IsDataLoading)
                {
                    return;
                }
                System.Threading.Tasks.Task.Factory.StartNew(() => vm.RefreshProxySettings());
            }
            else if (UserAuthenticationTab.IsSelected)
            {
                GUI.ViewModel.DiagnosticsViewModel vm = (GUI.ViewModel.DiagnosticsViewModel)DataContext;
                if (vm.IsDataLoading)
                {
                    return;
                }
                System.Threading.Tasks.Task.Factory.StartNew(() => vm.RefreshUserAuth());
            }
            else if (CloudcentralTab.IsSelected)
            {
                GUI.ViewModel.DiagnosticsViewModel vm = (GUI.ViewModel.DiagnosticsViewModel)DataContext;
                if (vm.IsDataLoading)
                {
                    return;
                }
                System.Threading.Tasks.Task.Factory.StartNew(() => vm.RefreshCloudCentralSettings());
            }
            else if (StatsServerSettingsTab.IsSelected)
            {
                GUI.ViewModel.DiagnosticsViewModel vm = (GUI.ViewModel.DiagnosticsViewModel)DataContext;
                if (vm.IsDataLoading)
                {
                    return;
                }
                System.Threading.Tasks.Task.Factory.StartNew(() => vm.RefreshStatsServerSettings());
            }
        }

        private void ToolsWindowClosing(object sender, CancelEventArgs e)
        {
            // A null DataContext skips the call, while any DataContext other than a
            // DiagnosticsViewModel makes the cast throw.
            GUI.ViewModel.DiagnosticsViewModel m = (GUI.ViewModel.DiagnosticsViewModel)DataContext;
            if (m == null)
                return;
            m.ShowAuthenticationWindow();
        }
    }
}
