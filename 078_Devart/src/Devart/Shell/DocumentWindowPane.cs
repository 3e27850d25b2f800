/*
 * A WinForms control that acts as the window for one document and shows that document's views
 * inside a DocumentHostControl. The constructor links the document to this window, opens the
 * document's views, picks the initial one and adds the document to ServiceManager.Documents. When
 * focus enters the host control, Activate runs: it refreshes the caption and makes this the active
 * window and the document the active document. Commands are routed through a target list: the
 * document, the active view's control, then a helper holding the shell's document command
 * handlers. The selection is stored here, and the property browser service is told to refresh when
 * it changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell.Utils;

namespace Devart.Shell
{
  internal sealed class DocumentWindowPane : Control, IDocumentWindow
  {
    #region Fields

    /// <summary>
    /// Set to null in Dispose, so members that may run after disposal, such as the ActiveView
    /// getter, check it first.
    /// </summary>
    DocumentHostControl documentHostControl;

    IDocument document;
    IHelpContext helpContext;
    /// <summary>
    /// Stays null until a selection is first set; SelectedObject reads element 0 of it.
    /// </summary>
    ArrayList selectedObjects;
    /// <summary>
    /// Receives the shell's document command handlers in the constructor and is always the last
    /// entry of the command target list.
    /// </summary>
    CommandTargetHelper commandTargetHelper;

    #endregion

    #region Constructor/destructor

    public DocumentWindowPane(IDocument document)
    {
      this.document = document;
      // Needed for all IDocument functions (ActiveView, OpenView, InitialView etc):
      document.Window = this;

      documentHostControl = new DocumentHostControl(document);
      documentHostControl.TabStop = true;
      documentHostControl.Dock = DockStyle.Fill;
      // Only views that are visible and have a control are opened; the one whose Name equals
      // document.InitialView is made active as it is opened.
      for (int i = 0; i < document.Views.Count; i++)
      {
        IDocumentView view = document.Views[i];
        if (view.Visible && view.Control != null)
        {
          documentHostControl.OpenView(view);
          if (document.InitialView == view.Name)
            documentHostControl.ActiveView = view;
        }
      }
      Controls.Add(documentHostControl);

      commandTargetHelper = new CommandTargetHelper();
      Shell.RegisterDocumentCommandHandlers(commandTargetHelper);

      // Any focus entry into the hosted views runs Activate, which makes this the active window
      // and document.
      documentHostControl.Enter += DocumentHostControlEnter;
      documentHostControl.Leave += DocumentHostControlLeave;

      ((IList)ServiceManager.Documents).Add(document);
    }

    /// <summary>
    /// The document's back reference is cleared before the host control is unhooked and disposed;
    /// the handlers are removed so the disposed host no longer calls Activate.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        document.Window = null;
        if (documentHostControl != null)
        {
          documentHostControl.Enter -= DocumentHostControlEnter;
          documentHostControl.Leave -= DocumentHostControlLeave;
          documentHostControl.Dispose();
          documentHostControl = null;
        }
      }
      base.Dispose(disposing);
    }

    #endregion

    #region IDocumentWindow Members

    /// <summary>
    /// When focus is inside the hosted views, F1 runs the shell's "F1Help" command from the
    /// "Standard" group and marks the event handled so base help does not run too; otherwise base
    /// handling applies.
    /// </summary>
    protected override void OnHelpRequested(HelpEventArgs e)
    {
      if (documentHostControl.ContainsFocus)
      {
        ServiceManager.Commands.InvokeCommand("F1Help", "Standard", null);
        e.Handled = true;
      }
      else
        base.OnHelpRequested(e);
    }

    /// <summary>
    /// WindowService rebuilds selectedObjects from the value, treating it as a collection when
    /// addAsCollection is true; the property browser is refreshed only if that service is
    /// registered.
    /// </summary>
    private void SetSelectedObjects(object selection, bool addAsCollection)
    {
      WindowService.SetSelectedObjects(ref selectedObjects, selection, addAsCollection);

      IPropertyBrowserService PropertyBrowserService = ServiceManager.TryGetService<IPropertyBrowserService>();
      if (PropertyBrowserService != null)
        PropertyBrowserService.UpdateSelectedObject(false);
    }

    /// <summary>
    /// Built anew on each call, so it follows the current active view; order is document, active
    /// view control, then commandTargetHelper, each added only when it implements ICommandTarget.
    /// </summary>
    IList<ICommandTarget> GetCommandTargetChain()
    {
      List<ICommandTarget> result = new List<ICommandTarget>();
      if (document is ICommandTarget)
        result.Add((ICommandTarget)document);
      if (ActiveView != null)
        if (ActiveView.Control is ICommandTarget)
          result.Add((ICommandTarget)ActiveView.Control);
      result.Add(commandTargetHelper);
      return result;
    }

    void DocumentHostControlEnter(object sender, EventArgs e)
    {
      Activate();
    }

    void DocumentHostControlLeave(object sender, EventArgs e)
    {
    }

    public IDocument Document
    {
      get { return document; }
    }

    public IDocumentView ActiveView
    {
      get
      {
        if (documentHostControl != null)
          return documentHostControl.ActiveView;
        else
          return null;
      }
      // Does nothing when the value is already active; a non-null view that is not visible is
      // opened through the document first, and null goes straight to the host control.
      set
      {
        if (documentHostControl.ActiveView != value)
        {
          if (value != null && !value.Visible)
            document.OpenView(value);
          documentHostControl.ActiveView = value;
        }
      }
    }

    public IHierarchy Hierarchy
    {
      get { return document.Hierarchy; }
    }

    public INode Item
    {
      get { return document.Item; }
    }

    public bool DrawBorders
    {
      get { return documentHostControl.DrawBorders; }
      set { documentHostControl.DrawBorders = value; }
    }

    public void SwapViews(IDocumentView view1, IDocumentView view2)
    {
      documentHostControl.SwapViews(view1, view2);
    }

    /// <summary>
    /// Adds a view to the host control; CloseView removes one the same way.
    /// </summary>
    public void OnViewOpen(IDocumentView view)
    {
      documentHostControl.OpenView(view);
    }

    public void CloseView(IDocumentView view)
    {
      documentHostControl.CloseView(view);
    }

    #endregion

    /// <summary>
    /// Builds the caption from the short caption of the document name, adds "*" when Modified is
    /// true, and runs the result through FileUtils.DuplicateMnemonicChar before setting Text.
    /// </summary>
    public void OnDocumentStateChanged()
    {
      string caption = MiscUtils.GetShortCaption(document.Name, this);
      if (document.Modified)
        caption += "*";
      Text = FileUtils.DuplicateMnemonicChar(caption);
    }

    /// <summary>
    /// This event MUST NOT BE CALLED FROM IDocument.CloseDocument method
    /// </summary>
    public void OnDocumentClosed()
    {
    }

    #region IWindow Members

    public string Caption
    {
      get { return Text; }
      set { Text = value; }
    }

    /// <summary>
    /// Returns null when nothing or an empty collection is selected; the setter stores the value as
    /// a single object.
    /// </summary>
    public object SelectedObject
    {
      get { return (selectedObjects != null && selectedObjects.Count > 0) ? selectedObjects[0] : null; }
      set { SetSelectedObjects(value, false); }
    }

    /// <summary>
    /// The getter can return null before any selection is set; the setter passes the value with
    /// addAsCollection true.
    /// </summary>
    public ICollection SelectedObjects
    {
      get { return selectedObjects; }
      set { SetSelectedObjects(value, true); }
    }
    
    public IHelpContext HelpContext
    {
      get { return helpContext; }
      set { helpContext = value; }
    }

    public void ShowNoActivate()
    {
    }

    /// <summary>
    /// The caption is refreshed before the window and document are made active.
    /// </summary>
    public void Activate()
    {
      OnDocumentStateChanged();

      ServiceManager.Windows.ActiveWindow = this;
      ServiceManager.Documents.ActiveDocument = document;
    }

    /// <summary>
    /// Asks the document service to close the document with SaveIfModified only when it is
    /// modified, otherwise with SaveOptions.None.
    /// </summary>
    public void Close()
    {
      ServiceManager.Documents.CloseDocument(document, document.Modified ? SaveOptions.SaveIfModified : SaveOptions.None);
    }

    #endregion

    #region ICommandTarget Members

    /// <summary>
    /// Comes from the active view's control when that control is an ICommandTarget; otherwise it is
    /// an empty string.
    /// </summary>
    public string ShortcutContext
    {
      get
      {
        ICommandTarget target = ActiveView != null ? ActiveView.Control as ICommandTarget : null;
        if (target != null)
          return target.ShortcutContext;
        else
          return string.Empty;
      }
    }

    /// <summary>
    /// Always throws; the handler registration shown here happens on commandTargetHelper in the
    /// constructor.
    /// </summary>
    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
      throw new System.InvalidOperationException();
    }

    /// <summary>
    /// Update and invoke both hand ServiceManager.Commands the same freshly built target list.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return ServiceManager.Commands.UpdateCommand(command, instance, GetCommandTargetChain());
    }

    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      return ServiceManager.Commands.InvokeCommand(command, instance, GetCommandTargetChain());
    }

    #endregion

    #region IWindow Members

    /// <summary>
    /// Explicit IWindow member that maps straight onto Control.Visible.
    /// </summary>
    bool IWindow.Visible
    {
      get
      {
        return Visible;
      }
      set
      {
        Visible = value;
      }
    }

    #endregion
  }
}
