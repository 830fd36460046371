namespace Ixlevik.LMnext.ILU
{
    using Ixlevik.LMnext.GUI;
    using DevExpress.Xpf.Grid;
    using System.Windows.Controls;

    public partial class DeactivateLicenseWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeactivateLicenseWindow"/> class.
        /// Closing is cancelled while the data context reports that the window cannot close.
        /// </summary>
        public DeactivateLicenseWindow()
        {
            this.InitializeComponent();
            // Closing is cancelled only when the data context implements ICanClose; any other or
            // null data context lets the window close.
            this.Closing += (s, e) =>
            {
                var extra = DataContext as ICanClose;
                if (extra != null)
                {
                    // CanClose false blocks every close, including the title-bar button.
                    e.Cancel = !extra.CanClose;
                }
            };
        }
    }
}
