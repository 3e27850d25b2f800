using System.Drawing;

namespace Devart.SytaTor.Trial
{
    /// <summary>The trial's message box: a caption, a text and the gradient of its header.</summary>
    public interface MessageBoxInterface
    {
        string MessageBoxCaption { get; set; }
        Color MessageBoxGradientBegin { get; set; }
        Color MessageBoxGradientEnd { get; set; }
        string MessageBoxText { get; set; }
        void ShowDialog();
    }
}
