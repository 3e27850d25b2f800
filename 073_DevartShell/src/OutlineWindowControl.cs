/*
 * A tool window body that shows the active document's outline control, or a placeholder label when
 * there is none. Document and window service events call AssignDocument, which swaps the displayed
 * child through CurrentControl. If the outline window is hidden or cannot take focus yet, the swap
 * is deferred by setting assignOutline and finished in OnPaint. Each outline control added is
 * tagged with its document, so DocumentClosed can find and remove it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

namespace Devart.Shell {
  public sealed class OutlineWindowControl : ToolWindowControl {
    private Label emptyOutline;
    private Control control;
    private IToolWindow window;
    /// <summary>
    /// Set when an outline still has to be shown once the control can paint; OnPaint clears it.
    /// </summary>
    private bool assignOutline;
    private IDocument document;

    public OutlineWindowControl() {
      this.HelpKeyword = CommonHelpKeywords.DocumentOutline;
      InitializeComponent();

      ServiceManager.Windows.WindowActiveViewChanged += WindowActiveViewChanged;
      ServiceManager.Documents.DocumentActivated += DocumentActivated;
      ServiceManager.Documents.DocumentClosed += DocumentClosed;
      document = ServiceManager.Documents.ActiveDocument;
      this.assignOutline = document != null;
    }
    
    /// <summary>
    /// Services are fetched with TryGetService and null-checked, so disposal still completes when a
    /// service cannot be obtained.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        IDocumentService docService = ServiceManager.TryGetService<IDocumentService>();
        if (docService != null) {
          docService.DocumentActivated -= DocumentActivated;
          docService.DocumentClosed -= DocumentClosed;
        }

        IWindowService winService = ServiceManager.TryGetService<IWindowService>();
        if (winService != null) {
          winService.WindowActiveViewChanged -= WindowActiveViewChanged;
        }
      }
      base.Dispose(disposing);
    }

    public Control CurrentControl {
      get {
        return control;
      }
      // Only the chosen child is visible: the old one is hidden, the label shows only for null,
      // and a new control is docked, tagged and added once, then reused.
      set {
        if (control != value) {
          if (control != null) {
            control.Visible = false;
          }
          emptyOutline.Visible = value == null;
          if (value != null) {
            int index = Controls.IndexOf(value);
            if (index == -1) {
              value.Dock = DockStyle.Fill;
              value.Tag = document;
              Controls.Add(value);
            }
            value.Visible = true;
          }
          control = value;
        }
      }
    }

    public void AssignDocument(IDocument document, bool force) {
      if (this.document != document || force) {
        this.document = document;
        if (window == null) {
          window = ServiceManager.Windows.FindToolWindow(ToolWindows.Outline);
        }

        // For example, with the outline window hidden, a new document leaves the label showing,
        // and the Invalidate call makes OnPaint retry with the stored document.
        if (document == null || window == null || !window.Visible || !CanFocus) {
          assignOutline = true;
          this.Invalidate();
          CurrentControl = null;
          return;
        }
        Control currentControl = document.OutlineControl;
        if (currentControl == null) {
          CurrentControl = null;
          return;
        }
        CurrentControl = currentControl;
      }
    }

    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
      if (assignOutline && document != null && Visible) {
        assignOutline = false;
        CurrentControl = document.OutlineControl;
      }
    }

    private void InitializeComponent() {
      emptyOutline = new Label();
      emptyOutline.TextAlign = ContentAlignment.TopCenter;
      emptyOutline.Location = new Point(0, 32);
      emptyOutline.Size = new Size(Width, Height - 32);
      emptyOutline.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
      emptyOutline.AutoSize = false;
      emptyOutline.Text = ShellSR.EmptyOutline;
      Controls.Add(emptyOutline);
    }

    private void WindowActiveViewChanged(IDocumentWindow win, IDocumentView oldView, IDocumentView newView) {
      AssignDocument(win.Document, true);
    }

    private void DocumentActivated(IDocument doc) {
      AssignDocument(doc, false);
    }

    private void DocumentClosed(IDocument doc) {
      // Only the document currently shown is reset; the outline controls of any closed document are removed.
      if (document == doc && doc.Window != null) {
        CurrentControl = null;
        document = null;
      }
      int i = 0;
      while (i < Controls.Count) {
        // RemoveAt shifts later controls down, so i advances only when nothing was removed.
        if (Controls[i].Tag == doc && Controls[i] != control) {
          Controls.RemoveAt(i);
        } else {
          i++;
        }
      }
    }
  }
}
