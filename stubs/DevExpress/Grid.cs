// Stand-in for the DevExpress WPF controls, not the real library: the grid is a plain WPF DataGrid.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid.Native;

namespace DevExpress.Xpf.Grid
{
    /// <summary>DataGrid that generates its columns only when none are declared.</summary>
    public class GridControl : DataGrid
    {
        GridViewBase view;

        public GridViewBase View
        {
            get { return view; }
            set
            {
                if (view != null) view.Grid = null;
                view = value;
                if (value != null) value.Grid = this;
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            AutoGenerateColumns = Columns.Count == 0;
        }

        // Raises ShowGridMenu, then hides the ContextMenu items that the handlers removed.
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            if (view == null || ContextMenu == null) return;
            var d = e.OriginalSource as DependencyObject;
            while (d is Visual && !(d is DataGridColumnHeader)) d = VisualTreeHelper.GetParent(d);
            var args = new GridMenuEventArgs(d is DataGridColumnHeader ? GridMenuType.Column : GridMenuType.Row);
            view.RaiseShowGridMenu(args);
            foreach (var item in ContextMenu.Items.OfType<FrameworkElement>())
                item.Visibility = args.Customizations.Any(a => a.ItemName == item.Name) ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    /// <summary>Text column bound to the property named like the column (its x:Name).</summary>
    [RuntimeNameProperty("Name")]
    public class GridColumn : DataGridTextColumn
    {
        string name;

        public string Name
        {
            get { return name; }
            // Setting Name here also sets the header and the bound property, unlike DevExpress,
            // where the bound property is named by FieldName.
            set { name = value; Header = value; Binding = new Binding(value); }
        }
    }

    public class GridViewBase : FrameworkContentElement
    {
        GridControl grid;

        /// <summary>The GridControl whose View this is.</summary>
        public GridControl Grid
        {
            get { return grid; }
            internal set { grid = value; OnGridChanged(); }
        }

        public event GridMenuEventHandler ShowGridMenu;

        internal void RaiseShowGridMenu(GridMenuEventArgs e) => ShowGridMenu?.Invoke(this, e);

        internal virtual void OnGridChanged() { }
    }

    public class SelectionView : GridViewBase
    {
        SearchControl searchControl;

        /// <summary>Filters the grid's rows to those with a property containing the typed text.</summary>
        public SearchControl SearchControl
        {
            get { return searchControl; }
            set
            {
                if (searchControl != null) searchControl.TextChanged -= OnSearchTextChanged;
                searchControl = value;
                if (value != null) value.TextChanged += OnSearchTextChanged;
            }
        }

        protected virtual SelectionStrategyBase CreateSelectionStrategy() => new RowSelectionStrategy(this);

        internal override void OnGridChanged()
        {
            if (Grid != null) CreateSelectionStrategy()?.Apply();
        }

        void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            if (Grid == null || !Grid.Items.CanFilter) return;
            Grid.CommitEdit(DataGridEditingUnit.Row, true); // filtering is refused while a row is being edited
            string text = searchControl.Text;
            Grid.Items.Filter = text.Length == 0 ? null : new Predicate<object>(row => row.GetType().GetProperties()
                .Any(p => p.GetIndexParameters().Length == 0 &&
                          Convert.ToString(p.GetValue(row, null)).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
        }
    }

    public class RowSelectionStrategy : SelectionStrategyBase
    {
        public RowSelectionStrategy(GridViewBase view) : base(view) { }

        internal override void Apply()
        {
            if (View?.Grid != null) View.Grid.SelectionUnit = DataGridSelectionUnit.FullRow;
        }
    }

    public enum GridMenuType { Column, Row }

    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    public class GridMenuEventArgs : EventArgs
    {
        public GridMenuEventArgs(GridMenuType menuType) { MenuType = menuType; }

        public GridMenuType MenuType { get; }

        public Collection<RemoveBarItemAndLinkAction> Customizations { get; } = new Collection<RemoveBarItemAndLinkAction>();
    }

    public class CustomColumnSortEventArgs : EventArgs
    {
        public CustomColumnSortEventArgs(GridColumn column, object value1, object value2)
        {
            Column = column; Value1 = value1; Value2 = value2;
        }

        public GridColumn Column { get; }
        public object Value1 { get; }
        public object Value2 { get; }
        public int Result { get; set; }
        public bool Handled { get; set; }
    }
}

namespace DevExpress.Xpf.Grid.Native
{
    public abstract class SelectionStrategyBase
    {
        protected SelectionStrategyBase(GridViewBase view) { View = view; }

        public GridViewBase View { get; }

        internal virtual void Apply() { }
    }
}
