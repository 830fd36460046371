// Stand-in for the DevExpress WPF controls, not the real library: bars drawn as plain WPF toolbars.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
    /// <summary>Content control that draws its Bars as ToolBars above its content.</summary>
    public class BarManager : ContentControl
    {
        static readonly ControlTemplate BarTemplate = CreateTemplate();

        static ControlTemplate CreateTemplate()
        {
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var bars = new FrameworkElementFactory(typeof(StackPanel), "PART_Bars");
            bars.SetValue(DockPanel.DockProperty, Dock.Top);
            dock.AppendChild(bars);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            dock.AppendChild(content);
            return new ControlTemplate(typeof(BarManager)) { VisualTree = dock };
        }

        // Set locally so the theme's ContentControl template cannot replace it.
        public BarManager() { Template = BarTemplate; }

        public Collection<BarButtonItem> Items { get; } = new Collection<BarButtonItem>();

        public Collection<Bar> Bars { get; } = new Collection<Bar>();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var panel = GetTemplateChild("PART_Bars") as Panel;
            if (panel == null) return;
            panel.Children.Clear();
            foreach (var bar in Bars)
            {
                var toolBar = new ToolBar();
                foreach (var link in bar.ItemLinks)
                {
                    var item = Items.FirstOrDefault(i => i.Name == link.BarItemName);
                    if (item == null) continue;
                    var button = new Button { Content = item.Name };
                    button.Click += (s, e) => item.RaiseItemClick();
                    toolBar.Items.Add(button);
                }
                panel.Children.Add(toolBar);
            }
        }
    }

    /// <summary>Every bar is drawn at the top whatever its DockInfo says.</summary>
    public class Bar
    {
        public BarDockInfo DockInfo { get; set; }

        public Collection<BarButtonItemLink> ItemLinks { get; } = new Collection<BarButtonItemLink>();
    }

    public enum BarContainerType { Top }

    public class BarDockInfo
    {
        public BarContainerType ContainerType { get; set; }
    }

    /// <summary>A FrameworkContentElement so that x:Name sets its Name.</summary>
    public class BarButtonItem : FrameworkContentElement
    {
        public event ItemClickEventHandler ItemClick;

        internal void RaiseItemClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
    }

    /// <summary>Shows the BarManager item whose Name equals BarItemName.</summary>
    public class BarButtonItemLink
    {
        public string BarItemName { get; set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarButtonItem item) { Item = item; }

        public BarButtonItem Item { get; }
    }

    /// <summary>Hides the menu item whose Name equals ItemName.</summary>
    public class RemoveBarItemAndLinkAction
    {
        public string ItemName { get; set; }
    }
}
