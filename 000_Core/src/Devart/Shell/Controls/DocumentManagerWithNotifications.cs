using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A document manager that tells when it puts off a piece of UI work (the layout that follows
  /// the activation of a document) to after the current message, and when that work has been
  /// done, so that a window can keep its redraw off until the manager has settled.
  /// </summary>
  public class DocumentManagerWithNotifications : DocumentManager
  {
    private int patchCount;

    public DocumentManagerWithNotifications()
    {
    }

    public DocumentManagerWithNotifications(IContainer container)
      : base(container)
    {
    }

    /// <summary>Raised when a UI operation is put off; each is followed by one DelayedUiOpertationProcessed.</summary>
    public event EventHandler UiOpertationDelayed;

    /// <summary>Raised when a put-off UI operation has run.</summary>
    public event EventHandler DelayedUiOpertationProcessed;

    /// <summary>The number of put-off UI operations that have not run yet.</summary>
    [Browsable(false)]
    public int PatchCount
    {
      get { return this.patchCount; }
    }

    /// <summary>
    /// The main window was disabled (a modal window opened): a tab drag in progress is cancelled,
    /// since it could not be finished.
    /// </summary>
    public virtual void OnMainWindowDisabled()
    {
      if (UIViewAdapter != null && UIViewAdapter.DragService != null && UIViewAdapter.DragService.DragItem != null)
        UIViewAdapter.DragService.CancelDragOperation();
    }

    protected override void Activate(Control child)
    {
      base.Activate(child);
      DelayUiOperation(UpdateContainerLayout);
    }

    /// <summary>
    /// Runs the operation after the current message when the container has a window, raising the
    /// two notifications around it; runs it at once otherwise.
    /// </summary>
    protected void DelayUiOperation(MethodInvoker operation)
    {
      if (operation == null)
        return;
      Control target = ContainerControl;
      if (target == null || target.IsDisposed || !target.IsHandleCreated)
      {
        operation();
        return;
      }
      this.patchCount++;
      OnUiOperationDelayed(EventArgs.Empty);
      target.BeginInvoke((MethodInvoker)delegate
      {
        try
        {
          operation();
        }
        finally
        {
          this.patchCount--;
          OnDelayedUiOperationProcessed(EventArgs.Empty);
        }
      });
    }

    protected virtual void OnUiOperationDelayed(EventArgs e)
    {
      EventHandler handler = UiOpertationDelayed;
      if (handler != null)
        handler(this, e);
    }

    protected virtual void OnDelayedUiOperationProcessed(EventArgs e)
    {
      EventHandler handler = DelayedUiOpertationProcessed;
      if (handler != null)
        handler(this, e);
    }

    private void UpdateContainerLayout()
    {
      Control container = ContainerControl;
      if (container != null && !container.IsDisposed && !IsDisposing)
        container.PerformLayout();
    }
  }
}
