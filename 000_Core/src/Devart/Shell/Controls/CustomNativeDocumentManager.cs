using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The document manager that lays out the views of one document window (its own tabs, not
  /// the shell's): activation of a view can be suspended while the window switches views, so that
  /// no other view activates in between.
  /// </summary>
  public class CustomNativeDocumentManager : DocumentManagerWithNotifications
  {
    private int activationSuspendCount;

    public CustomNativeDocumentManager()
    {
    }

    public CustomNativeDocumentManager(IContainer container)
      : base(container)
    {
    }

    /// <summary>True while SuppressActivation calls outnumber ResumeActivation calls.</summary>
    [Browsable(false)]
    public bool IsActivationSuppressed
    {
      get { return this.activationSuspendCount > 0; }
    }

    public void SuppressActivation()
    {
      this.activationSuspendCount++;
    }

    public void ResumeActivation()
    {
      if (this.activationSuspendCount > 0)
        this.activationSuspendCount--;
    }

    protected override void Activate(Control child)
    {
      if (IsActivationSuppressed)
        return;
      base.Activate(child);
    }
  }
}
