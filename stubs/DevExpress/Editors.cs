// Stand-in for the DevExpress WPF controls, not the real library: the search box is a plain TextBox.
namespace DevExpress.Xpf.Editors
{
    public class SearchControl : System.Windows.Controls.TextBox
    {
    }
}
