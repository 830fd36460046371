namespace Ixlevik.LMnext.ILU
{
    /// <summary>
    /// Interaction logic for ReceiptFileWindow.xaml
    /// </summary>
    public partial class ReceiptFileWindow
    {
        public ReceiptFileWindow()
        {
            InitializeComponent();
        }
    }
}
