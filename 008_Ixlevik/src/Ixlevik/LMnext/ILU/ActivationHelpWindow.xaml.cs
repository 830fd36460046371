/*
 * Code-behind for an activation help window. Once its content is rendered, it starts the view
 * model's progress. On closing, it sends the disable-activation-help message if
 * DontShowNextTimeIsChecked is set.
 */
using Ixlevik.LMnext.GUI.ViewModel;
using System;
using System.Windows;

namespace Ixlevik.LMnext.ILU
{
    /// <summary>
    /// Interaction logic for ActivationHelpWindow.xaml
    /// </summary>
    public partial class ActivationHelpWindow : Window
    {
        public ActivationHelpWindow()
        {
            InitializeComponent();

            this.Closing += (s, e) => 
            {
                // The DataContext must be an ActivationWindowHelpViewModel, or the cast throws.
                ActivationWindowHelpViewModel viewmodel = (ActivationWindowHelpViewModel)DataContext;
                if(viewmodel.DontShowNextTimeIsChecked)
                    viewmodel.SendDisableActivationHelpMessage();
            };
        }
         private void Window_ContentRendered(object sender, EventArgs e)
        {
            ActivationWindowHelpViewModel viewmodel = (ActivationWindowHelpViewModel)DataContext;
            viewmodel.StartProgress();
        }
    }
}
