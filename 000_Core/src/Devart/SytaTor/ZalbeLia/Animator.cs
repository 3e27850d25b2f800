using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.UI;
using Devart.SytaTor.UI.Common;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Plays an animated picture (the loading circle when none is given) for the popups that wait for data
  /// (quick info, parameter info, the member list): while started, it steps to the picture's next frame on a
  /// timer and raises FrameChanged with it, so that the window repaints with CurrentFrame.
  /// </summary>
  public class Animator : IDisposable
  {
    private const int FrameInterval = 100;
    private readonly AnimatedImage image;
    private readonly Timer timer = new Timer { Interval = FrameInterval };
    private Image currentFrame;

    public Animator()
      : this(null)
    {
    }

    public Animator(Image image)
    {
      this.image = new AnimatedImage(image ?? UiUtils.LoadingCircle);
      currentFrame = this.image.GetNextFrame();
      timer.Tick += OnTick;
    }

    /// <summary>Raised with the new frame each time the picture steps on.</summary>
    public event EventHandler<Image> FrameChanged;

    public Image CurrentFrame
    {
      get { return currentFrame; }
    }

    public void Start()
    {
      timer.Start();
    }

    public void Stop()
    {
      timer.Stop();
    }

    private void OnTick(object sender, EventArgs e)
    {
      currentFrame = image.GetNextFrame();
      EventHandler<Image> handler = FrameChanged;
      if (handler != null)
        handler(this, currentFrame);
    }

    public void Dispose()
    {
      timer.Stop();
      timer.Dispose();
    }
  }
}
