/*
 * Code-behind for a license activation window that opens centred over the top of the main window
 * and lets its DataContext veto closing. It also adjusts a DevExpress grid of activation codes.
 * The grid's column menu loses its column chooser and grouping items, and Quantity values sort as
 * numbers. A quantity textbox accepts only keystrokes that keep its text a positive integer.
 * CustomSelectionView supplies a row-based selection strategy for the grid.
 */
using System.Windows;
using System.Windows.Input;
using Ixlevik.LMnext.GUI;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Bars;
using System;
using System.Collections.Generic;

namespace Ixlevik.LMnext.ILU
{
    /// <summary>
    /// Interaction logic for ActivateLicenseWindow.xaml
    /// </summary>
    public partial class ActivateLicenseWindow : Window
    {
        public ActivateLicenseWindow()
        {
            InitializeComponent();

            // Set Left and Top locations via code, relative to the main window
            this.Left = Application.Current.MainWindow.Left + Application.Current.MainWindow.Width / 2 - this.Width / 2;
            // As a worked example, a main window with Left 100 and Width 800 and this window with
            // Width 400 give Left = 100 + 400 − 200 = 300, which centres it horizontally.
            this.Top = Application.Current.MainWindow.Top;


            // Closing is cancelled while an ICanClose DataContext reports CanClose false; any
            // other DataContext never blocks closing.
            Closing += (s, e) =>
            {
                var m = this.DataContext as GUI.ICanClose;
                if (m != null)
                {
                    e.Cancel = !m.CanClose;
                }
            };

            // Enables Find as You Type in the search control
            this.ActivationCodesView.SearchControl = this.ActivationCodesSearchControl;
        }
        private void TableView_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            // Only column header menus are trimmed; other menu types keep their default items.
            if (e.MenuType == GridMenuType.Column)
            {
                e.Customizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemColumnChooser" });
                e.Customizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemGroupColumn" });
                e.Customizations.Add(new RemoveBarItemAndLinkAction { ItemName = "ItemGroupBox" });
                return;
            }
        }
        private void clearGrouping_ButtonClick(object sender, ItemClickEventArgs e)
        {
        }

        private void groupByProduct_ButtonClick(object sender, ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// Quantity cells are compared as integers, so "9" sorts before "10" (Compare(9, 10) is
        /// negative) rather than after it as strings.
        /// </summary>
        private void grid_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            int value2, value1;
            if(String.Equals(e.Column.Name, "Quantity") && 
                Int32.TryParse((string) e.Value1, out value1) && 
                Int32.TryParse((string) e.Value2, out value2))
            { 
                e.Result = Comparer<int>.Default.Compare(value1, value2);
                
                
            }
            e.Handled = true;
        }

        private void btExpandAll_ItemClick(object sender, ItemClickEventArgs e)
        {
        }

        private void btCollapseAll_ItemClick(object sender, ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// The candidate text is the current text with the typed characters appended. "1" then "2"
        /// gives 12 and is accepted, while "0", "-" or an overflowing "99999999999" all leave
        /// newValue at 0 and the keystroke is rejected.
        /// </summary>
        private void ValidateNewQuantityTextbox(object sender, TextCompositionEventArgs e)
        {
            try
            {
                int newValue = 0;
                Int32.TryParse((sender as TextBox).Text + e.Text, out newValue);
                if (newValue > 0)
                    e.Handled = false;
                else
                    e.Handled = true;
            }
            catch
            {
                e.Handled = true;
            }
        }
    }
    public class CustomSelectionView : SelectionView
        {
            protected override DevExpress.Xpf.Grid.Native.SelectionStrategyBase CreateSelectionStrategy()
            {
                return new RowSelectionStrategy((base.Grid.View as GridViewBase));
            }
        }

}
