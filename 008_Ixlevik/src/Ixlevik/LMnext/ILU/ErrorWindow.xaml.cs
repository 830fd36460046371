/*
 * Code-behind for an error window whose Expander header text follows its state: "Show Suggestions"
 * when collapsed, "Hide Suggestions" when expanded.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixlevik.LMnext.ILU
{
    /// <summary>
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    public partial class ErrorWindow : Window
    {
        public ErrorWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both handlers cast the sender to Expander, so they throw if they are attached to any
        /// other element.
        /// </summary>
        private void Collapse(object sender, RoutedEventArgs e)
        {
            ((Expander)sender).Header = "Show Suggestions";
        }

        private void Expand(object sender, RoutedEventArgs e)
        {
            ((Expander)sender).Header = "Hide Suggestions";
        }
    }
}
