/*
 * Moves an enclosing escape handler's ActiveWindow onto the given window when its control gains
 * focus, and takes it back when focus moves away. Enter searches the control's parent chain for
 * the nearest IEscapeHandler. On Leave, the release happens at once when the control sits directly
 * in a DocumentContainer with no handler above it. Otherwise the release is deferred, either until
 * the next document activation or until a posted BeginInvoke call runs, and a bar control keeping
 * focus blocks it. fParentDynamic lets a later Enter cancel a deferred release.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using IWindow = Devart.Shell.IWindow;

namespace RP
{

  /// <summary>
  /// Points the enclosing IEscapeHandler at this window while the control has focus, and releases it after
  /// focus leaves for somewhere else.
  /// </summary>
  internal class EscapeHandlerWrapper : IDisposable
  {
    private readonly IWindow fWindow;

    private Control fControl;
    private IEscapeHandler fEscapeHandler;
    /// <summary>
    /// Enter sets this false and Leave sets it true. CloseEscapeHandler releases only while it is
    /// still true, so re-entering the control before a deferred release runs cancels that release.
    /// </summary>
    private bool fParentDynamic;

    public EscapeHandlerWrapper(Control control, IWindow window)
    {
      fWindow = window;
      fControl = control;
      fControl.Enter += new EventHandler(ControlEnter);
      fControl.Leave += new EventHandler(ControlLeave);
    }

    public void Dispose()
    {
      if (fControl != null)
      {
        fControl.Enter -= new EventHandler(ControlEnter);
        fControl.Leave -= new EventHandler(ControlLeave);
        fControl = null;
      }
    }

    private void ControlEnter(object sender, EventArgs e)
    {
      fParentDynamic = false;
      fEscapeHandler = FindEscapeHandler(fControl.Parent);
      if (fEscapeHandler != null)
        fEscapeHandler.ActiveWindow = fWindow;
    }

    private void ControlLeave(object sender, EventArgs e)
    {
      fParentDynamic = true;

      IEscapeHandler escapeHandler2 = FindEscapeHandler(fControl.Parent);
      // A control sitting in a DocumentContainer with no handler above it releases at once, using
      // the handler found at the last Enter.
      if (escapeHandler2 == null && fControl.Parent is DocumentContainer)
        ReleaseWindow();
      else if (fEscapeHandler == escapeHandler2)
      {
        Control activeControl = (fEscapeHandler as Form)?.ActiveControl;
        // Focus moving to a bar control leaves the window active for the handler.
        if (activeControl is CustomBarControl)
          return;

        DocumentManager documentManager = FindAppropriateManager(activeControl);
        // When a document manager has documents, release waits for its next DocumentActivated
        // event; otherwise it is posted to the message queue.
        if (documentManager?.View?.Documents?.Count > 0)
          documentManager.View.DocumentActivated += new DocumentEventHandler(ViewDocumentActivated);
        else
          ChangeProperties(fControl);
      }
    }

    void ViewDocumentActivated(object sender, DocumentEventArgs e)
    {
      BaseView v = (BaseView)sender;
      // The handler unsubscribes itself, so one Leave produces at most one deferred release.
      v.DocumentActivated -= new DocumentEventHandler(ViewDocumentActivated);
      ChangeProperties(v.Manager.ContainerControl);
    }

    private void ChangeProperties(Control control)
    {
      control.BeginInvoke(new MethodInvoker(CloseEscapeHandler));
    }

    private void ReleaseWindow()
    {
      // The window is cleared only if the handler still points at it, so a window that has since
      // taken over is not cleared.
      if (fEscapeHandler != null && fEscapeHandler.ActiveWindow == fWindow)
        fEscapeHandler.ActiveWindow = null;
    }

    private static IEscapeHandler FindEscapeHandler(Control control)
    {
      while (control != null)
      {
        if (control is IEscapeHandler m)
          return m;

        control = control.Parent;
      }
      return null;
    }

    private static DocumentManager FindAppropriateManager(Control control)
    {      
      DocumentContainer documentContainer = control as DocumentContainer;
      DocumentManager manager = documentContainer?.Manager;

      // A container without its own manager falls back to the first sibling container in the same
      // DocumentsHost that has one.
      if (documentContainer != null && manager == null)
      {
        if (documentContainer.Parent is DocumentsHost documentHost)
        {
          documentContainer = documentHost.Containers.FirstOrDefault(val => val.Manager != null);
          manager = documentContainer?.Manager;
        }
      }
      return manager;
    }

    private void CloseEscapeHandler()
    {
      if (fParentDynamic)
        ReleaseWindow();
    }
  }
}
