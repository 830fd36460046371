using System.Windows.Controls;

namespace Ixlevik.LMnext.GUI.View
{
    /// <summary>
    /// Small busy indicator; windows show or hide it while their view model works.
    /// </summary>
    public class CircularProgressBarSmall : UserControl
    {
        public CircularProgressBarSmall()
        {
            Content = new ProgressBar { IsIndeterminate = true, Width = 80, Height = 10 };
        }
    }
}
